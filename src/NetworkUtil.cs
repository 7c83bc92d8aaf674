/*
 * Wraps WebClient calls for the uploader: synchronous GET, POST and PUT helpers that return the
 * response bytes, a file download, and an asynchronous file PUT. The PUT's progress and completion
 * events write straight into MaxUploader's static fields, which is how the polling host learns the
 * upload's state. A JSON helper serialises objects with reference loops ignored.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Newtonsoft.Json;

namespace MaxServer
{
    static class NetworkUtil
    {
        /// <summary>
        /// Shared by ConvertToJson; ignoring reference loops stops serialisation from throwing on
        /// self-referencing objects.
        /// </summary>
        static JsonSerializerSettings _jsettings = new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
        internal static string ConvertToJson(dynamic obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented, _jsettings);
        }

        /// <summary>
        /// post数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        internal static byte[] PostData(string url, string content)
        {
            // A new client is created and disposed for every call; the content is sent as UTF-8
            // bytes.
            using (WebClient webClient = new WebClient())
            {
                return webClient.UploadData(url, "POST", Encoding.UTF8.GetBytes(content));
            }
        }
        /// <summary>
        /// get获取数据
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        internal static byte[] DownLoadData(string url)
        {
            using (WebClient webClient = new WebClient())
            {
                return webClient.DownloadData(url);
            }

        }
        internal static void DownLoadFile(string url, string filename)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadFile(url, filename);
            }
        }

        /// <summary>
        /// put文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        internal static void PutFile(string url, string path)
        {
            // The long-timeout client is used here because this call carries the zip itself; the
            // method returns as soon as UploadFileAsync has started.
            using (MyWebClient wc = new MyWebClient())
            {

                wc.UploadProgressChanged += new UploadProgressChangedEventHandler(Client_UploadProgressChanged);
                wc.UploadFileCompleted += new UploadFileCompletedEventHandler(Client_UploadFileCompleted);
            // The file is sent as a raw octet-stream body with the PUT method.
            wc.Headers.Add("Content-Type", "application/octet-stream");
            Uri uri = new Uri(url);
            wc.UploadFileAsync(uri, "PUT", path);
            }

        }


        /// <summary>
        /// Progress is copied as a whole percentage, 0 to 100, into the field that getpb returns.
        /// </summary>
        private static void Client_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            MaxUploader.m_pb = e.ProgressPercentage;
        }
        private static void Client_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
           
            // On an error the uploader's failure state is set, mirroring the catch in
            // PutFileThread.
            if (e.Error != null)
            {
                MaxUploader.m_pb = 0;
                MaxUploader.m_errmsg = "文件上传失败";
                MaxUploader.logger.Warn("文件上传失败");
                MaxUploader.m_taskState = true;
                MaxUploader.havefile = false;
                MaxUploader.m_isPutFileSuccess = false;
            }
            else
            {
                MaxUploader.m_pb = 100;
                MaxUploader.m_isPutFileSuccess = true;
                MaxUploader.logger.Info("文件上传完成！");

            }
            // Set on both outcomes so getThread2 sees the end of the upload.
            MaxUploader.m_thread2 = true;
        }
        /// <summary>
        /// Same as PostData but with the PUT method; init uses it with an empty body.
        /// </summary>
        internal static byte[] PutData(string url, string content)
        {
            using (WebClient webClient = new WebClient())
            {
                return webClient.UploadData(url, "PUT", Encoding.UTF8.GetBytes(content));
            }
        }
    }
}
