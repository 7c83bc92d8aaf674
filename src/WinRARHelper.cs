/*
 * Runs WinRAR as a hidden child process to archive a folder or extract an archive, and waits for
 * it to exit. Compress reads the executable path from a registry command value, while DeCompress
 * takes it from Configuration.Instance.RARPath; both methods first create the destination
 * directory.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace MaxServer
{
	internal class WinRARHelper
	{
		internal static void Compress(string path, string rarPath, string rarName)
		{
			if (!Directory.Exists(rarPath))
			{
				Directory.CreateDirectory(rarPath);
			}

			RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey("Applications\\WinRAR.exe\\shell\\open\\command");
			string winRarPath = registryKey.GetValue("WinRAR").ToString();
			registryKey.Close();
			// Drops the first character and the last six, so a value shaped like
			// "C:\WinRAR\WinRAR.exe" "%1" becomes the bare executable path.
			winRarPath = winRarPath.Substring(1, winRarPath.Length - 7);

			ProcessStartInfo info = new ProcessStartInfo();
			info.FileName = winRarPath;
			// A relative rarName is resolved against rarPath, which is set as the working
			// directory below.
			info.Arguments = string.Format("a \"{0}\" \"{1}\" -r", rarName, path);
			info.WindowStyle = ProcessWindowStyle.Hidden;
			info.WorkingDirectory = rarPath;
			using (Process process = new Process())
			{
				process.StartInfo = info;
				process.Start();
				process.WaitForExit();
			}
		}

		internal static void DeCompress(string sourcePath, string targetPath)
		{
			if (!Directory.Exists(targetPath))
			{
				Directory.CreateDirectory(targetPath);
			}

			ProcessStartInfo info = new ProcessStartInfo();
			info.FileName = Configuration.Instance.RARPath;
			info.Arguments = string.Format("x \"{0}\" \"{1}\" -y", sourcePath, targetPath);
			info.WindowStyle = ProcessWindowStyle.Hidden;
			info.WorkingDirectory = Path.GetDirectoryName(sourcePath);
			using (Process process = new Process())
			{
				process.StartInfo = info;
				process.Start();
				process.WaitForExit();
			}
		}
	}
}
