// Plays the host's part (3ds Max's scripts): logs in, collects the scene and its files, zips and
// uploads them, names the project and prints its web link and the upload history.
using System;
using System.IO;
using System.Threading;
using MaxServer;

namespace UploadExample
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: UploadExample user password projectName sceneFile [file ...]");
                return 2;
            }
            var uploader = new MaxUploader();
            uploader.init();
            uploader.username(args[0]);
            if (!uploader.Login(args[1]))
            {
                Console.WriteLine(uploader.LoginFailMsg());
                return 1;
            }
            File.Copy(args[3], uploader.GetSavePath());
            for (int i = 4; i < args.Length; i++)
            {
                uploader.CopyImage(args[i]);
            }
            uploader.ZipPath();
            Wait(uploader.getThread1, uploader.getzip, "zip");
            if (!uploader.isZipSuccess() || !uploader.GetOSSUrl())
            {
                return Fail(uploader);
            }
            uploader.putfile();
            Wait(uploader.getThread2, uploader.getpb, "upload");
            if (!uploader.isPutFileSuccess() || !uploader.getProname(args[2]) || !uploader.getH5Url())
            {
                return Fail(uploader);
            }
            Console.WriteLine("project: " + uploader.H5Url());
            Console.WriteLine("history: " + string.Join(", ", uploader.getallurl()));
            return 0;
        }

        static void Wait(Func<bool> running, Func<float> progress, string step)
        {
            while (running())
            {
                Console.WriteLine(step + " " + progress() + "%");
                Thread.Sleep(100);
            }
            Console.WriteLine(step + " " + progress() + "%");
        }

        static int Fail(MaxUploader uploader)
        {
            Console.WriteLine(uploader.GetErrorMsg());
            return 1;
        }
    }
}
