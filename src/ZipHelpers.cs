/*
 * Packs each named stream into one zip held in memory at compression level 9, then returns it
 * rewound to the start. Each input stream is disposed after it is copied, and MaxUploader.m_zip is
 * set to the percentage of entries done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace MaxServer
{
	internal class ZipHelpers
	{
		internal static Stream PackageManyZip(Dictionary<string, Stream> streams)
		{
			byte[] buffer = new byte[6500];
			MemoryStream memoryStream = new MemoryStream();
			MemoryStream outStream = new MemoryStream();
			using (ZipOutputStream zipOutputStream = new ZipOutputStream(outStream))
			{
				zipOutputStream.SetLevel(9);
				int entriesDone = 0;
				foreach (KeyValuePair<string, Stream> entry in streams)
				{
					entriesDone++;
					MaxUploader.logger.Info(entry.Key);
					using (Stream stream = entry.Value)
					{
						zipOutputStream.PutNextEntry(new ZipEntry(entry.Key));
						while (true)
						{
							int bytesRead = stream.Read(buffer, 0, buffer.Length);
							if (bytesRead <= 0)
							{
								break;
							}
							zipOutputStream.Write(buffer, 0, bytesRead);
						}
						zipOutputStream.Flush();
					}
					// For 3 entries this gives 33, 66 and 100; an empty dictionary never reaches
					// this division.
					MaxUploader.m_zip = entriesDone * 100 / streams.Count;
				}
				zipOutputStream.Finish();
				outStream.Position = 0;
				// The copy happens inside the using block because disposing the ZipOutputStream
				// also closes outStream by default.
				outStream.CopyTo(memoryStream, buffer.Length);
			}
			memoryStream.Position = 0;
			return memoryStream;
		}
	}
}
