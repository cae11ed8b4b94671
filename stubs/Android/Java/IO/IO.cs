// Stand-in for Android (Mono.Android): Java.IO (File and the streams the app uses) over System.IO.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.IO
{
    public interface ISerializable : IJavaObject, IDisposable
    {
    }

    public interface ICloseable : IJavaObject, IDisposable
    {
        void Close();
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException()
        {
        }

        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException()
        {
        }

        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    public class File : Java.Lang.Object, ISerializable, IComparable
    {
        public static readonly string Separator = "/";

        private readonly string path;

        public File(string pathname)
        {
            path = pathname ?? throw new Java.Lang.NullPointerException();
        }

        public File(string parent, string child)
        {
            // Unlike java.io.File, a null child with an empty or null parent gives a null path
            // instead of throwing NullPointerException. Path.Combine also drops the parent when
            // the child starts with a slash, where Java joins them.
            path = string.IsNullOrEmpty(parent) ? child : System.IO.Path.Combine(parent, child ?? string.Empty);
        }

        public File(File parent, string child)
        {
            path = parent == null ? child : System.IO.Path.Combine(parent.path, child ?? string.Empty);
        }

        public File(Java.Net.URI uri)
        {
            path = new Uri(uri.ToString()).LocalPath;
        }

        public string Path
        {
            get { return path; }
        }

        public string AbsolutePath
        {
            // GetFullPath collapses . and .. segments, which Java's getAbsolutePath keeps.
            get { return System.IO.Path.GetFullPath(path); }
        }

        public string CanonicalPath
        {
            // Symbolic links are not resolved here, unlike Java's getCanonicalPath.
            get { return System.IO.Path.GetFullPath(path); }
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(path.TrimEnd('/')); }
        }

        public string Parent
        {
            // This is built from the absolute path, so a bare relative name such as a.txt gets the
            // working directory, where Java returns null.
            get { return System.IO.Path.GetDirectoryName(AbsolutePath); }
        }

        public bool IsFile
        {
            get { return System.IO.File.Exists(path); }
        }

        public bool Exists()
        {
            return System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
        }

        public long Length()
        {
            return System.IO.File.Exists(path) ? new System.IO.FileInfo(path).Length : 0;
        }

        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(path))
            {
                return false;
            }
            // Where creation fails, for instance because a file holds the path, this throws
            // instead of returning false as Java does.
            System.IO.Directory.CreateDirectory(path);
            return true;
        }

        public bool CreateNewFile()
        {
            if (Exists())
            {
                return false;
            }
            System.IO.File.WriteAllBytes(path, Array.Empty<byte>());
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
                return true;
            }
            if (System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.Delete(path);
                    return true;
                }
                catch (System.IO.IOException)
                {
                    return false;
                }
            }
            return false;
        }

        public bool CanWrite()
        {
            // Fixed at true, whereas Java returns false unless the path exists and may be written.
            return true;
        }

        public string[] List()
        {
            if (!System.IO.Directory.Exists(path))
            {
                return null;
            }
            var names = new List<string>();
            foreach (var entry in System.IO.Directory.GetFileSystemEntries(path))
            {
                names.Add(System.IO.Path.GetFileName(entry));
            }
            return names.ToArray();
        }

        public static File CreateTempFile(string prefix, string suffix)
        {
            return CreateTempFile(prefix, suffix, null);
        }

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            string dir = directory?.AbsolutePath ?? System.IO.Path.GetTempPath();
            System.IO.Directory.CreateDirectory(dir);
            // A null prefix becomes tmp and short prefixes are allowed, where Java throws for a
            // null prefix or one under three characters.
            string name = (prefix ?? "tmp") + Guid.NewGuid().ToString("N").Substring(0, 12) + (suffix ?? ".tmp");
            var file = new File(System.IO.Path.Combine(dir, name));
            file.CreateNewFile();
            return file;
        }

        public override string ToString()
        {
            return path;
        }

        public override bool Equals(object obj)
        {
            return obj is File other && other.path == path;
        }

        public override int GetHashCode()
        {
            return path.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            return string.CompareOrdinal(path, (obj as File)?.path);
        }
    }

    public abstract class InputStream : Java.Lang.Object, ICloseable
    {
        public abstract int Read();

        public virtual int Read(byte[] buffer)
        {
            return Read(buffer, 0, buffer.Length);
        }

        public virtual int Read(byte[] buffer, int offset, int length)
        {
            int count = 0;
            while (count < length)
            {
                int b = Read();
                if (b < 0)
                {
                    break;
                }
                buffer[offset + count++] = (byte)b;
            }
            return count == 0 && length > 0 ? -1 : count;
        }

        public virtual int Available()
        {
            return 0;
        }

        public virtual void Close()
        {
        }
    }

    public abstract class OutputStream : Java.Lang.Object, ICloseable
    {
        public abstract void Write(int b);

        public virtual void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        public virtual void Write(byte[] buffer, int offset, int length)
        {
            for (int i = 0; i < length; i++)
            {
                Write(buffer[offset + i]);
            }
        }

        public virtual void Flush()
        {
        }

        public virtual void Close()
        {
        }
    }

    public class FileInputStream : InputStream
    {
        private readonly System.IO.FileStream stream;

        public FileInputStream(string name)
        {
            if (!System.IO.File.Exists(name))
            {
                throw new FileNotFoundException(name);
            }
            stream = System.IO.File.OpenRead(name);
        }

        public FileInputStream(File file) : this(file.Path)
        {
        }

        public override int Read()
        {
            return stream.ReadByte();
        }

        public override int Read(byte[] buffer, int offset, int length)
        {
            if (length == 0)
            {
                return 0;
            }
            int n = stream.Read(buffer, offset, length);
            return n == 0 ? -1 : n;
        }

        public override int Available()
        {
            return (int)(stream.Length - stream.Position);
        }

        public override void Close()
        {
            stream.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            stream.Dispose();
        }
    }

    public class FileOutputStream : OutputStream
    {
        private readonly System.IO.FileStream stream;

        public FileOutputStream(string name) : this(name, false)
        {
        }

        public FileOutputStream(string name, bool append)
        {
            // A missing directory raises System.IO's DirectoryNotFoundException here, not Java's
            // FileNotFoundException.
            stream = new System.IO.FileStream(name, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write);
        }

        public FileOutputStream(File file) : this(file.Path, false)
        {
        }

        public FileOutputStream(File file, bool append) : this(file.Path, append)
        {
        }

        public override void Write(int b)
        {
            stream.WriteByte((byte)b);
        }

        public override void Write(byte[] buffer, int offset, int length)
        {
            stream.Write(buffer, offset, length);
        }

        public override void Flush()
        {
            stream.Flush();
        }

        public override void Close()
        {
            stream.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            stream.Dispose();
        }

        public static implicit operator System.IO.Stream(FileOutputStream output)
        {
            return output?.stream;
        }
    }

    public class ByteArrayOutputStream : OutputStream
    {
        private readonly System.IO.MemoryStream stream = new System.IO.MemoryStream();

        public ByteArrayOutputStream()
        {
        }

        /// <summary>
        /// The size is ignored; Java uses it as the starting capacity and throws
        /// IllegalArgumentException when it is negative.
        /// </summary>
        public ByteArrayOutputStream(int size)
        {
        }

        public override void Write(int b)
        {
            stream.WriteByte((byte)b);
        }

        public override void Write(byte[] buffer, int offset, int length)
        {
            stream.Write(buffer, offset, length);
        }

        public byte[] ToByteArray()
        {
            return stream.ToArray();
        }

        public int Size()
        {
            return (int)stream.Length;
        }

        public void Reset()
        {
            stream.SetLength(0);
        }

        public override string ToString()
        {
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static implicit operator System.IO.Stream(ByteArrayOutputStream output)
        {
            return output?.stream;
        }
    }
}

namespace Java.Net
{
    public class URI : Java.Lang.Object
    {
        private readonly string value;

        /// <summary>
        /// The string is stored unparsed; java.net.URI throws URISyntaxException for a malformed
        /// one.
        /// </summary>
        public URI(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public class URL : Java.Lang.Object
    {
        private readonly string value;

        /// <summary>
        /// The string is likewise stored unparsed, where java.net.URL throws MalformedURLException.
        /// </summary>
        public URL(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
