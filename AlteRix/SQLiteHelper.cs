/*
 * Wraps a sqlite-net connection to the app's database file in the user's Documents folder. Model
 * classes call TableExists before most statements, then run typed queries or raw statements
 * through QueryDatabase, DeleteDataByQuery, UpdateDataByQuery or the insert methods. Query
 * failures come back as null, while errors from the table check, deletes and updates are rethrown.
 * getObject hands out one shared instance, and each other constructor call opens a new connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;

namespace AlteRix
{
    public class SQLiteHelper
    {

        /// <summary>
        /// Backing field for getObject. It stays null until the first access.
        /// </summary>
        public static SQLiteHelper sqliteHelper;
        SQLiteConnection db = null;
        /// <summary>
        /// Recomputes the global AppSettings.DbPath on every construction. The second constructor
        /// argument tells sqlite-net to store DateTime values as ticks. If opening fails, db stays
        /// null and later calls on it throw NullReferenceException.
        /// </summary>
        public SQLiteHelper()
        {
            AppSettings.DbPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), AppSettings.DbName);
            try
            {
                db = new SQLiteConnection(AppSettings.DbPath, true);
            }
            catch (Exception)
            {

            }
        }
        public void InsertOrReplace<T>(T tobject)
        {
            db.InsertOrReplace(tobject);
        }

        /// <summary>
        /// Returns the number of rows inserted, not the new key. sqlite-net writes an autoincrement
        /// key back into tobject.
        /// </summary>
        public int Insert<T>(T tobject)
        {
            return db.Insert(tobject);
        }

        /// <summary>
        /// CreateTable creates the table from T's mapping when it is absent, and the result is true
        /// when it reports Created or Migrated. A second CreateTable call happens only when the
        /// first result is neither of those.
        /// </summary>
        public bool TableExists<T>(string tableName) where T : new()
        {
            try
            {
                return (db.CreateTable<T>() == CreateTableResult.Created || db.CreateTable<T>() == CreateTableResult.Migrated) ? true : false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the mapped rows, an empty list when nothing matches, or null when the query
        /// throws. Callers therefore check for null before reading Count.
        /// </summary>
        public List<T> QueryDatabase<T>(string query) where T : new()
        {
            try
            {
                var lsttobject = db.Query<T>(query);
                if (lsttobject != null)
                {
                    return lsttobject;
                }

            }
            catch (Exception)
            {

               
            }
            return null;
        }
        /// <summary>
        /// Same contract, with each ? placeholder bound to args in order.
        /// </summary>
        public List<T> QueryDatabase<T>(string query, params object[] args) where T : new()
        {
            try
            {
                var lsttobject = db.Query<T>(query, args);
                if (lsttobject != null)
                {
                    return lsttobject;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Deletes the row of T whose primary key equals obj. Returns true when a row was removed.
        /// </summary>
        public bool DeleteData<T>(object obj) where T : new()
        {
            var success = false;
            try
            {
                var result = 0;
                result = db.Delete<T>(obj);
                if(result != 0 && result > 0)
                {
                    success = true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return success;
        }
        /// <summary>
        /// Runs any statement, not only deletes. Returns true when it affected at least one row and
        /// false for zero.
        /// </summary>
        public bool DeleteDataByQuery<T>(string query) where T : new()
        {
            var issucess = false;
            try
            {
                var result = 0;
                result = db.Execute(query);
                if (result != 0 && result > 0)
                {
                    issucess = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return issucess;
        }
        public bool DeleteDataByQuery<T>(string query, params object[] args) where T : new()
        {
            var issucess = false;
            try
            {
                var result = 0;
                result = db.Execute(query, args);
                if (result != 0 && result > 0)
                {
                    issucess = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return issucess;
        }
        /// <summary>
        /// Same contract as DeleteDataByQuery: true only when Execute reports more than zero
        /// affected rows.
        /// </summary>
        public bool UpdateDataByQuery<T>(string query) where T : new()
        {
            var issucess = false;
            try
            {
                var result = 0;
                result = db.Execute(query);
                if (result != 0 && result > 0)
                {
                    issucess = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return issucess;
        }
        public bool UpdateDataByQuery<T>(string query, params object[] args) where T : new()
        {
            var issucess = false;
            try
            {
                var result = 0;
                result = db.Execute(query, args);
                if (result != 0 && result > 0)
                {
                    issucess = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return issucess;
        }

        public void CloseConnection()
        {
            if (db != null)
                db.Close();
        }

        /// <summary>
        /// Creates the shared helper on first access and returns the same instance on every later
        /// call.
        /// </summary>
        public static SQLiteHelper getObject
        {
            get
            {
                if (sqliteHelper == null)
                {
                    sqliteHelper = new SQLiteHelper();
                }
                return sqliteHelper;
            }
        }
    }
}
