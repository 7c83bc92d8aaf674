using System;
using System.IO;
using System.Threading;
using Xunit;

// MaxUploader keeps its state in static fields and the zip job changes the current folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MaxServer.Tests
{
    /// <summary>
    /// Points APPDATA at a new temporary folder before each test, as the host's machine has one.
    /// </summary>
    public abstract class AppDataTest
    {
        protected readonly string AppData;
        protected readonly MaxUploader Uploader = new MaxUploader();

        protected AppDataTest()
        {
            AppData = NewFolder();
            Environment.SetEnvironmentVariable("APPDATA", AppData);
        }

        protected static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Zips UploadFile into max.zip on the library's thread and waits for it.
        /// </summary>
        protected void Zip()
        {
            Uploader.ZipPath();
            while (Uploader.getThread1())
            {
                Thread.Sleep(20);
            }
        }
    }
}
