// Stand-in for Mono.Android's Java bindings: Java.Lang.Object/Class and Java.IO.File/FileOutputStream over plain .NET files.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose() { }
    }

    public sealed class Class : Object
    {
        public Type Type { get; }
        Class(Type type) { Type = type; }
        public static Class FromType(Type type) => new Class(type);
        /// <summary>The class name Android knows the component by (here the .NET full name).</summary>
        public string Name => Type.FullName;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent, child); }
        public string Path { get; }
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        /// <summary>
        /// A directory is never deleted here and gives false, unlike Java's File.delete, which also
        /// removes an empty directory.
        /// </summary>
        public bool Delete() { if (!System.IO.File.Exists(Path)) return false; System.IO.File.Delete(Path); return true; }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly System.IO.FileStream stream;
        public FileOutputStream(File file) { stream = new System.IO.FileStream(file.Path, System.IO.FileMode.Create); }
        public void Write(byte[] buffer) => stream.Write(buffer, 0, buffer.Length);
        public void Flush() => stream.Flush();
        public void Close() => stream.Dispose();
        public override void Dispose() => stream.Dispose();
    }
}
