/*
 * Saves a document stream as a PDF in the app's local data folder and returns the file's path.
 * Share replaces any earlier file of the same name, then writes the bytes that
 * ConvertStream.ToByteArray reads from the stream.
 */
using System;
using Xamarin.Forms;
using static Xamarin.Essentials.Platform;
using Java.IO;
using ZendaRix.Droid;
using Android;
using Android.Content;
using ZendaRix.Object;

[assembly: Dependency(typeof(ShareAndroid))]
namespace ZendaRix.Droid
{
    public class ShareAndroid : IShare
    {
        public string  Share(System.IO.Stream stream, string nameDocument)
        {


            // The name gets ".pdf" appended, so "report" becomes report.pdf under
            // LocalApplicationData.
            Java.IO.File root = new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), nameDocument + ".pdf");

            string filePath = root.Path;

            // Delete if there's precedent copy
            if (root.Exists())
                root.Delete();

            Java.IO.FileOutputStream output = new Java.IO.FileOutputStream(root);
            output.Write(ConvertStream.ToByteArray(stream));
            output.Flush();
            output.Close();

            return filePath;

        }
        public class ConvertStream
        {
            /// <summary>
            /// Rewinds to position 0, so the stream must be seekable, and the whole stream is
            /// copied wherever its position was. Read may return fewer bytes than requested, so the
            /// loop repeats until the buffer is full.
            /// </summary>
            public static byte[] ToByteArray(System.IO.Stream stream)
            {
                stream.Position = 0;
                byte[] buffer = new byte[stream.Length];
                for (int totalBytesCopied = 0; totalBytesCopied < stream.Length;)
                    totalBytesCopied += stream.Read(buffer, totalBytesCopied, Convert.ToInt32(stream.Length) - totalBytesCopied);
                return buffer;
            }
        }
    }
}
