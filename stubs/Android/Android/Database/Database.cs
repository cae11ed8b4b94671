// Stand-in for Android (Mono.Android): Android.Database (ICursor over in-memory rows, DatabaseUtils).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Database
{
    public interface ICursor : IJavaObject, IDisposable
    {
        int Count { get; }

        int Position { get; }

        int ColumnCount { get; }

        string[] GetColumnNames();

        bool IsClosed { get; }

        bool IsAfterLast { get; }

        void Close();

        int GetColumnIndex(string columnName);

        int GetColumnIndexOrThrow(string columnName);

        string GetColumnName(int columnIndex);

        string GetString(int columnIndex);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        double GetDouble(int columnIndex);

        bool IsNull(int columnIndex);

        bool MoveToFirst();

        bool MoveToNext();

        bool MoveToPosition(int position);

        bool MoveToLast();
    }

    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] columns;
        private readonly List<object[]> rows = new List<object[]>();
        private int position = -1;

        public MatrixCursor(string[] columnNames)
        {
            // A null column array gives an empty cursor in this stub, unlike Android, whose
            // MatrixCursor constructor throws on null.
            columns = columnNames ?? new string[0];
        }

        public void AddRow(object[] columnValues)
        {
            // The row length is not checked here, unlike Android, which throws
            // IllegalArgumentException when the values do not match the column count.
            rows.Add(columnValues);
        }

        public void AddRow(IDictionary<string, object> values)
        {
            var row = new object[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                values.TryGetValue(columns[i], out row[i]);
            }
            rows.Add(row);
        }

        public int Count
        {
            get { return rows.Count; }
        }

        public int Position
        {
            get { return position; }
        }

        public int ColumnCount
        {
            get { return columns.Length; }
        }

        public string[] GetColumnNames()
        {
            return (string[])columns.Clone();
        }

        public bool IsClosed { get; private set; }

        public bool IsAfterLast
        {
            get { return position >= rows.Count; }
        }

        public void Close()
        {
            IsClosed = true;
        }

        public int GetColumnIndex(string columnName)
        {
            return Array.IndexOf(columns, columnName);
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = GetColumnIndex(columnName);
            if (index < 0)
            {
                throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
            }
            return index;
        }

        public string GetColumnName(int columnIndex)
        {
            return columns[columnIndex];
        }

        private object Value(int columnIndex)
        {
            if (position < 0 || position >= rows.Count)
            {
                throw new CursorIndexOutOfBoundsException("Index " + position + " requested, with a size of " + rows.Count);
            }
            // An out-of-range column gives null here, so the getters return null or 0, unlike
            // Android, which throws CursorIndexOutOfBoundsException.
            return columnIndex < 0 || columnIndex >= rows[position].Length ? null : rows[position][columnIndex];
        }

        public string GetString(int columnIndex)
        {
            return Value(columnIndex)?.ToString();
        }

        public int GetInt(int columnIndex)
        {
            // Convert rounds a double, so 2.7 gives 3, unlike Android, which truncates it to 2.
            return Convert.ToInt32(Value(columnIndex) ?? 0);
        }

        public long GetLong(int columnIndex)
        {
            return Convert.ToInt64(Value(columnIndex) ?? 0L);
        }

        public double GetDouble(int columnIndex)
        {
            return Convert.ToDouble(Value(columnIndex) ?? 0d);
        }

        public bool IsNull(int columnIndex)
        {
            return Value(columnIndex) == null;
        }

        public bool MoveToFirst()
        {
            return MoveToPosition(0);
        }

        public bool MoveToNext()
        {
            return MoveToPosition(position + 1);
        }

        public bool MoveToLast()
        {
            return MoveToPosition(rows.Count - 1);
        }

        public bool MoveToPosition(int newPosition)
        {
            position = Math.Max(-1, Math.Min(newPosition, rows.Count));
            return position >= 0 && position < rows.Count;
        }
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message)
        {
        }
    }

    public static class DatabaseUtils
    {
        public static void DumpCursor(ICursor cursor)
        {
            // This stub logs the dump, unlike Android, which prints it to System.out.
            Android.Util.Log.Debug("DatabaseUtils", DumpCursorToString(cursor));
        }

        public static string DumpCursorToString(ICursor cursor)
        {
            if (cursor == null)
            {
                return "null cursor";
            }
            var sb = new System.Text.StringBuilder();
            int start = cursor.Position;
            cursor.MoveToPosition(-1);
            while (cursor.MoveToNext())
            {
                for (int i = 0; i < cursor.ColumnCount; i++)
                {
                    // Each row is written here as name=value pairs on one line, not in Android's
                    // format.
                    sb.Append(cursor.GetColumnName(i)).Append('=').Append(cursor.GetString(i)).Append(' ');
                }
                sb.Append('\n');
            }
            cursor.MoveToPosition(start);
            return sb.ToString();
        }
    }
}
