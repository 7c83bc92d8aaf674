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
				int num = 0;
				foreach (KeyValuePair<string, Stream> current in streams)
				{
					num++;
					string key = current.Key;
					MaxUploader.logger.Info(key);
					// Each input stream is disposed once copied, so callers hand over ownership.
					using (Stream stream = current.Value)
					{
						zipOutputStream.PutNextEntry(new ZipEntry(key));
						while (true)
						{
							int num2 = stream.Read(buffer, 0, buffer.Length);
							if (num2 <= 0)
							{
								break;
							}
							zipOutputStream.Write(buffer, 0, num2);
						}
						zipOutputStream.Flush();
					}
					// Integer percent of entries done, e.g. 3 of 4 gives 75.
					MaxUploader.m_zip = num * 100 / streams.Count;
				}
				zipOutputStream.Finish();
				outStream.Position = 0L;
				// Copied out before the using block ends, since disposing the zip stream also
				// closes outStream.
				outStream.CopyTo(memoryStream, 6500);
			}
			memoryStream.Position = 0L;
			return memoryStream;
		}
	}
}
