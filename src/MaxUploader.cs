/*
 * Drives an upload of 3ds Max files from a local folder to a web model portal and exposes each
 * step as a method for a polling host. Files gathered in the UploadFile folder under APPDATA are
 * zipped to max.zip on a worker thread, an upload address is requested, the zip is PUT on a second
 * thread, and a finish request returns a viewing URL. All state lives in static fields, so every
 * instance shares it. The network callbacks in NetworkUtil write the progress and result flags.
 * Data dependencies fix the order: log in, zip, GetOSSUrl, putfile, getProname, then getH5Url.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.IO.Compression;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using System.Net.NetworkInformation;
using NLog;
using Newtonsoft.Json.Linq;


namespace MaxServer
{
    public class MaxUploader
    {
        /// <summary>
        /// Sent as the maxversion parameter on each login and compared with the server's version in
        /// init.
        /// </summary>
        internal static string m_version = "16.1";//版本号
        //用户验证
        internal static string m_userid = null;//用户id
        internal static string m_password = null;//密码
        internal static bool m_needupdata = false;//是否需要跟新
        internal static string m_LoginFailMsg = null;//登陆失败信息

        //网盘相关
        internal static string m_usersign = null;//网盘密匙
        internal static string m_id = null;//网盘用户ID
        /// <summary>
        /// Set by GetOSSUrl when the server already has a zip with the same size and MD5;
        /// PutFileThread consumes it and skips the upload.
        /// </summary>
        internal static bool havefile = false;//是否有相同记录

        //压缩文件相关
        internal static bool m_isZipSuccess = false;//文件压缩是否成功
        /// <summary>
        /// Written true by ZipFile when its thread ends, whether the zip worked or failed; cleared
        /// by ZipPath and by the first getThread1 that sees it.
        /// </summary>
        internal static bool m_thread1 = false;//压缩过程是否完成
        /// <summary>
        /// Maps each file name in the upload folder to an in-memory copy of its bytes, rebuilt on
        /// every ZipFile run.
        /// </summary>
        internal static Dictionary<string, Stream> data = new Dictionary<string, Stream>();//压缩数据

        //文件上传相关
        internal static bool m_isPutFileSuccess = false;//文件上传是否成功
        internal static bool m_thread2 = false;//文件上传过程是否完成

        ///异常报错
        internal static string m_errmsg = null;//返回当前报错信息
        /// <summary>
        /// Set true on every failure path and by H5Url; only setTaskState sets it false.
        /// </summary>
        internal static bool m_taskState = true;//是否出错或结束

        ///跳转链接
        internal static string m_ossurl = null;//申请OSS的URL
        internal static string m_proname = null;//项目名称
        internal static string m_H5url = null;//H5Url
        internal static bool m_isgetH5url = false;//是否已经获取过H5url

        //广告相关
        internal static string m_advurl = "";//跳转广告网址
        internal static string m_advurl2 = "";//跳转广告网址


        //进度
        internal static int m_pb = 0;//上传进度
        internal static int m_zip = 0;//获取压缩进度
        /// <summary>
        /// Keyed by project name followed directly by project id, each mapped to that project's
        /// show URL; filled by getallurl and read by showUrl.
        /// </summary>
        internal static Dictionary<string, string> allurl = new Dictionary<string, string>();
        public static Logger logger = LogManager.GetCurrentClassLogger();


        //获取压缩进度
        public float getzip()
        {
            return m_zip;

        }
        /// <summary>
        /// Polling call that returns true while the zip thread is running. The first call after it
        /// ends returns false and resets the flag, so later calls return true again until the next
        /// run ends.
        /// </summary>
        public bool getThread1()
        {
            if (m_thread1 == true)
            {
                m_thread1 = false;
                return false;
            }
            else
                return true;
        }
        //获取网盘上传进度
        public float getpb()
        {
            return m_pb;
        }
        public bool getThread2()
        {
            if (m_thread2 == true)
            {
                m_thread2 = false;
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// Read-and-clear: a true result is reported once, after which the flag is false until the
        /// next successful zip; isPutFileSuccess works the same way for the upload.
        /// </summary>
        public bool isZipSuccess()
        {
            if (m_isZipSuccess == true)
            {
                m_isZipSuccess = false;
                return true;
            }
            else
                return m_isZipSuccess;
        }
        public bool isPutFileSuccess()
        {
            if (m_isPutFileSuccess == true)
            {
                m_isPutFileSuccess = false;
                return true;
            }
            else
                return false;
        }
        public bool getTaskState()
        {
            return m_taskState;
        }
        /// <summary>
        /// Lets the host mark a task as running (false); failures and H5Url set it back to true.
        /// </summary>
        public void setTaskState(bool state)
        {
            m_taskState = state;
        }
        public void updata()
        {
            try
            {
                Process.Start("http://www.modelportal.example/max.html");
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// 下载广告图片
        /// </summary>
        /// <param name="path"></param>
        public void copyImages(string path)
        {
            try
            {
                // Both image files are removed first, so a failed download leaves no old
                // advertisement image behind.
                File.Delete(path + "\\advi.png");
                File.Delete(path + "\\advis.png");
                //通过http获取imgesUrl
                byte[] d = NetworkUtil.DownLoadData("http://user.modelportal.example/user/plugin-ad.action?type=1");
                JToken json = JObject.Parse(Encoding.UTF8.GetString(d));
                if (json["errorid"].ToString() == "0")
                {
                    m_advurl = json["jumpUrl"].ToString();
                    m_advurl2 = json["jumpUrl_2"].ToString();
                    // The server's image addresses are prefixed with "http:", so a value such as
                    // "//host/a.png" becomes an absolute http URL.
                    string imgUrl = "http:" + json["adUrl"].ToString();
                    string imgUrl2 = "http:" + json["adUrl_2"].ToString();
                    logger.Info(" m_advurl: " + m_advurl);
                    logger.Info(" m_advurl2: " + m_advurl2);
                    logger.Info("imgUrl: " + imgUrl);
                    logger.Info("imgUrl2: " + imgUrl2);
                    NetworkUtil.DownLoadFile(imgUrl, path + "\\advi.png");
                    NetworkUtil.DownLoadFile(imgUrl2, path + "\\advis.png");

                }
                else
                {
                    // The old images are already gone at this point and the jump URLs keep their
                    // previous values.
                    logger.Warn("get imgurl is fail");
                    return;
                }
                logger.Info("get image success");
               
            }
            catch
            {

                logger.Warn("download image is fali");
            }

        }


        public void ClickAdvert()
        {
            try
            {
                // An empty or non-http(s) value fails this check, so only a web address is ever
                // passed to Process.Start.
                if (!IsWebUrl(m_advurl))
                {
                    logger.Warn("click advert fail");
                    return;
                }
                Process.Start(m_advurl);
                logger.Info("click advert");
            }
            catch
            {
                logger.Warn("click advert fail");
            }
        }
        public void ClickAdvertTwo()
        {
            try
            {
                // Unlike ClickAdvert, an empty second address returns without logging a warning.
                if (m_advurl2 == "")
                    return;
                if (!IsWebUrl(m_advurl2))
                {
                    logger.Warn("click advert fail");
                    return;
                }
                Process.Start(m_advurl2);
                logger.Info("click advert");
            }
            catch
            {
                logger.Warn("click advert fail");
            }
        }


        /// <summary>
        /// 读取上次登陆信息
        /// </summary>
        /// <returns></returns>
        public bool readUserInfo()
        {
            try
            {
                // Reads the two Base64 lines that Login and automaticLogins write to the enui
                // file, decoding them with the system default encoding; a missing or malformed
                // file ends in the catch and returns false.
                StreamReader file = new StreamReader(Environment.GetEnvironmentVariable("APPDATA") + "//enui");
                m_userid = Encoding.Default.GetString(Convert.FromBase64String(file.ReadLine()));
                m_password = Encoding.Default.GetString(Convert.FromBase64String(file.ReadLine()));
                file.Dispose();
                // Both values must be non-empty; a stored blank password still returns false even
                // though the fields were overwritten.
                if (m_userid != "" && m_userid != null && m_password != "" && m_password != null)
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }


        public string GetUserId()
        {
            return m_userid;
        }
        public string GetPassword()
        {
            return m_password;
        }
        public string GetId()
        {
            return m_id;
        }


        /// <summary>
        /// 获取要保存的文件路径
        /// </summary>
        /// <returns></returns>
        public String GetSavePath()
        {
            // Creates the upload folder if needed, then deletes any existing mainMax.max so the
            // returned path points to no file.
            if (!Directory.Exists(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\UploadFile"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\UploadFile");
            }
            string mainmax = Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\UploadFile\\mainMax.max";
            File.Delete(mainmax);
            return mainmax;
        }

        /// <summary>
        /// 写入一个路径用于获取代码
        /// </summary>
        /// <param name="path"></param>
        public void logPath(String path)
        {
            // Appends the given text as a new line to a fixed file, creating it if absent.
            string filepath = "E:\\asd.txt";
            using (StreamWriter file = new StreamWriter(filepath, true))
            {
                file.WriteLine(path);
            }
        }
        /// <summary>
        /// 复制图片到masUploadManager/MaxSource/UploadFile
        /// </summary>
        /// <param name="path"></param>
        public void CopyImage(String path)
        {
            try
            {
                if (!Directory.Exists(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\UploadFile"))
                {
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\UploadFile");
                }
                if (path != null && path != "")
                {

                    // Only the file name is kept, so two sources with the same name overwrite each
                    // other in the upload folder; a null or empty path copies nothing and errors
                    // are swallowed.
                    String filename = Path.GetFileName(path);
                    String newpath = Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\UploadFile\\" + filename;
                    File.Copy(path, newpath, true);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 历史任务url
        /// </summary>
        /// <returns></returns>
        public string[] getallurl()
        {
            logger.Info("Get Historical Record");
            try
            {
                int pageno = 1;
                // The sign and id come from the last successful login; page 1 is requested without
                // a pageno parameter.
                string url = "http://3d.modelportal.example/project/my-model.action?sign=" + m_usersign + "&userid=" + m_id;
                logger.Info("http://3d.modelportal.example/project/my-model.action?userid=" + m_id);
                allurl.Clear();
                byte[] d = NetworkUtil.DownLoadData(url);
                JToken json = JObject.Parse(Encoding.UTF8.GetString(d));
                // A non-SUCCESS reply is only logged; parsing still continues and usually throws
                // into the catch.
                if (json["msg"].ToString() != "SUCCESS")
                {
                    logger.Warn("get history task fail");
                }
                // Entries are read only when the reply really is page 1; pageSize items are
                // indexed from model, so a page with fewer items throws into the catch.
                if (pageno == Convert.ToInt32(json["pageNo"].ToString()))//判断pageno是否一致
                {
                    //解析数据返回
                    for (int i = 0; i < Convert.ToInt32(json["pageSize"].ToString()); i++)
                    {
                        if (!allurl.ContainsKey(json["model"][i]["pName"].ToString() + json["model"][i]["pId"].ToString()))
                        {
                            // The key concatenates pName and pId, e.g. "Room" and "42" give
                            // "Room42"; repeated keys keep their first URL.
                            allurl.Add(json["model"][i]["pName"].ToString() + json["model"][i]["pId"].ToString(), json["model"][i]["showUrl"].ToString());
                        }
                    }

                }
                int pagecount = Convert.ToInt32(json["pageSum"].ToString());
                logger.Info("history task pagecount:" + pagecount);
                // Pages 2 to pageSum are fetched in turn; with pageSum 3 the loop requests
                // pageno=2 and pageno=3 and stops at the first page that fails.
                for (int i = 2; i <= pagecount; i++)
                {
                    byte[] d2 = NetworkUtil.DownLoadData(url + "&pageno=" + i);
                    JToken json2 = JObject.Parse(Encoding.UTF8.GetString(d2));
                    if (json2["msg"].ToString() != "SUCCESS")
                    {
                        logger.Warn("get url fail,pageno: " + i);
                        break;
                    }
                    for (int j = 0; j < Convert.ToInt32(json2["pageSize"].ToString()); j++)
                    {
                        if (!allurl.ContainsKey(json2["model"][j]["pName"].ToString() + json2["model"][j]["pId"].ToString()))
                        {
                            allurl.Add(json2["model"][j]["pName"].ToString() + json2["model"][j]["pId"].ToString(), json2["model"][j]["showUrl"].ToString());
                        }
                    }

                }
            }
            catch
            {
                // Any error only ends the paging early; whatever was collected so far is still
                // returned below.
                logger.Info("All Read Count：" + allurl.Count);

            }

            // Returns just the keys, in the dictionary's enumeration order; the host passes one
            // back to showUrl.
            string[] text = new string[allurl.Count];
            int k = 0;
            foreach (var key in allurl)
            {

                text[k] = key.Key;
                k++;
            }
            return text;
        }

        public bool showUrl(string key)
        {
            // Opens the stored URL only if the key exists and the value is an absolute http or
            // https address.
            if (allurl.ContainsKey(key) && IsWebUrl(allurl[key]))
            {
                Process.Start(allurl[key]);
                return true;
            }
            else
                return false;
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            // Accepts only absolute URIs with an http or https scheme, so relative paths, file: or
            // other schemes return false.
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// 把一个文件读入二进制
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Stream FileToStream(string fileName)
        {
            // Copies the whole file into memory so the file handle is closed before zipping and
            // before the folder is emptied.
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] byteArray = new byte[fs.Length];
            fs.Read(byteArray, 0, byteArray.Length);
            fs.Close();
            return new MemoryStream(byteArray);
        }

        /// <summary>
        /// 把二进制写入一个文件
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName"></param>
        public void StreamToFile(Stream stream, string fileName)
        {
            // Reads Length bytes from the stream's current position and rewinds it to 0
            // afterwards, then writes the bytes to a new or truncated file.
            byte[] byteArray = new byte[stream.Length];
            stream.Read(byteArray, 0, byteArray.Length);
            stream.Seek(0, SeekOrigin.Begin);
            FileStream fs = new FileStream(fileName, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            bw.Write(byteArray);
            bw.Close();
            fs.Close();
        }

        /// <summary>
        /// 压缩文件到MaxUploadManager/MaxSource/max.zip
        /// </summary>
        public void ZipFile()
        {
            try
            {
                m_pb = 0;
                m_zip = 0;
                // Any previous max.zip is deleted before the new archive is built.
                string path = Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\max.zip";
                File.Delete(path);
                string filepath1 = Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\UploadFile";
                DirectoryInfo directoryInfo = new DirectoryInfo(filepath1);
                data.Clear();
                foreach (FileInfo file in directoryInfo.GetFiles())
                {
                    if (!data.ContainsKey(file.Name))
                    {
                        // Only top-level files are collected; subfolders are not added to the
                        // archive.
                        Stream st1 = FileToStream(filepath1 + "\\" + file.Name);
                        data.Add(file.Name, st1);
                    }
                }
                var current = Directory.GetCurrentDirectory();
                // The working directory is switched to the upload folder only around
                // PackageManyZip and then restored.
                Directory.SetCurrentDirectory(filepath1);
                Stream stream = ZipHelpers.PackageManyZip(data);
                Directory.SetCurrentDirectory(current);
                this.StreamToFile(stream, path);
                //删掉Max文件保存目录
                DirectoryInfo root = new DirectoryInfo(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\UploadFile");
                // Once the archive is written, every file and subfolder in the upload folder is
                // deleted, read-only ones first made normal, so the next task starts empty.
                foreach (FileSystemInfo fsinfo in root.GetFileSystemInfos())
                {
                    if (fsinfo is DirectoryInfo)     //判断是否为文件夹   
                    {
                        DirectoryInfo subdir = new DirectoryInfo(fsinfo.FullName);
                        if ((subdir.Attributes & FileAttributes.ReadOnly) != 0)
                        {
                            subdir.Attributes = FileAttributes.Normal;
                        }
                        subdir.Delete(true);
                    }
                    else
                    {
                        if (File.GetAttributes(fsinfo.FullName).ToString().IndexOf("ReadOnly") != -1)
                        {
                            File.SetAttributes(fsinfo.FullName, FileAttributes.Normal);
                        }
                        File.Delete(fsinfo.FullName);      //删除子目录和文件   
                    }
                }

                m_isZipSuccess = true;
                logger.Info("zip file success");
                m_zip = 100;//压缩进度
            }
            catch
            {
                m_errmsg = "文件压缩失败";
                m_isZipSuccess = false;
                m_taskState = true;
                logger.Warn("zip file fail");
            }
            // Set after both success and failure so the poller in getThread1 always sees the
            // thread end.
            m_thread1 = true;//线程结束
        }


        /// <summary>
        /// 开启压缩线程
        /// </summary>
        public void ZipPath()
        {
            // Clears the done flag before starting, so getThread1 reports running until the new
            // thread finishes.
            m_thread1 = false;
            Thread th = new Thread(new ThreadStart(this.ZipFile));
            th.Start();
        }

        /// <summary>
        /// 返回Max压缩文件名（globaldata.GetSavePath）
        /// </summary>
        /// <returns></returns>
        public string getPath()
        {
            return Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\max.zip";
        }


        /// <summary>
        /// Blanks the stored credentials and H5Url state, so readUserInfo has to run after it for
        /// automatic login to have values.
        /// </summary>
        public bool init()
        {
            //执行自动登陆
            m_isgetH5url = false;
            //设置账号密码为空
            m_userid = "";
            m_password = "";
            //获取远端配置
            try
            {
                //获取登陆信息
                string url = "http://user.modelportal.example/user/get-plugin-info.action?type=1&osType=1";
                string content = "";
                // Sends an empty PUT body to fetch the plugin's settings; true is returned
                // whenever errorid is "0", whatever the version comparison gives.
                byte[] d = NetworkUtil.PutData(url, content);
                JToken json = JObject.Parse(Encoding.UTF8.GetString(d));
                if (json["errorid"].ToString() == "0")
                {
                    m_needupdata = true;
                    if (json["version"].ToString() != m_version)
                    {
                        string[] r = json["version"].ToString().Split('.');
                        string[] r1 = m_version.Split('.');
                        // m_needupdata stays true when the versions match; it is cleared only when
                        // they differ and the server's first part is at least the local one, e.g.
                        // server "17.0" against "16.1" gives 17 >= 16 and clears it.
                        if (Convert.ToInt32(r[0]) >= Convert.ToInt32(r1[0]))//是否是大版本号
                        {
                            m_needupdata = false;
                        }

                    }
                    return true;
                }
            }
            catch
            {
                logger.Warn("inspect updata fail");
            }
            return false;
        }
        public bool IsNeedUpData()
        {
            return m_needupdata;
        }

        /// <summary>
        /// //用于自动登陆
        /// </summary>
        /// <returns></returns>
        /// 
        public bool automaticLogins()
        {
            try
            {
                // Checks for the empty string that init stores, so an empty field fails before any
                // request is sent.
                if (m_userid == "")
                {
                    m_LoginFailMsg = "未输入用户名!";
                    return false;
                }
                if (m_password == "")
                {
                    m_LoginFailMsg = "未输入密码!";
                    return false;
                }
                // User and password are URL-encoded into a GET query; the reply's user.sign and
                // user.userid become m_usersign and m_id for every later portal request.
                byte[] d = NetworkUtil.DownLoadData("http://user.modelportal.example/user/login.action?user=" + WebUtility.UrlEncode(m_userid) + "&passwd=" + WebUtility.UrlEncode(m_password) + "&uol=1&maxversion=" + m_version);
                JToken json = JObject.Parse(Encoding.UTF8.GetString(d));
                if (json["errorid"].ToString() != "0")
                {
                    m_LoginFailMsg = json["errmsg"].ToString();
                    logger.Warn("errortype1 , userid = " + m_userid + " automatic login fail");
                    return false;
                }
                m_usersign = json["user"]["sign"].ToString();//网盘密匙
                m_id = json["user"]["userid"].ToString();//userid
                // After a successful login both values are saved as Base64 lines in the enui file,
                // which readUserInfo reads back on the next start.
                string[] c = { Convert.ToBase64String(Encoding.Default.GetBytes(m_userid)),
                            Convert.ToBase64String(Encoding.Default.GetBytes(m_password))};
                File.WriteAllLines(Environment.GetEnvironmentVariable("APPDATA") + "//enui", c);
                logger.Info("userid = " + m_userid + " automatic login success");
            }
            catch
            {
                logger.Warn("automatic login fail");
                m_LoginFailMsg = "示例3D服务器连接失败，请检查网络连接!";
                return false;
            }
            return true;
        }

        //获取H5url进度
        public bool isGetH5Url()
        {
            return m_isgetH5url;
        }
        public void ChangeH5UrlState(bool b)
        {
            m_isgetH5url = b;
        }

        /// <summary>
        /// 忘记密码按钮打开网页
        /// </summary>
        public void FindPassword()
        {
            Process.Start("https://www.modelportal.example/find.html");
        }

        /// <summary>
        /// 注册按钮打开网页
        /// </summary>
        public void Registerbtn()
        {
            Process.Start("http://www.modelportal.example/register.html?form=3");
        }

        public void username(string userid)
        {
            m_userid = userid;
        }
        public void password(string password)
        {
            m_password = password;
        }
        /// <summary>
        /// 手动登陆
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool Login(string password)
        {
            try
            {

                // The user name must already be set through username; the password comes in as an
                // argument.
                if (m_userid == "")
                {
                    m_LoginFailMsg = "未输入用户名!";
                    return false;
                }
                if (password == "")
                {
                    m_LoginFailMsg = "未输入密码!";
                    return false;
                }
                byte[] d = NetworkUtil.DownLoadData("http://user.modelportal.example/user/login.action?user=" + WebUtility.UrlEncode(m_userid) + "&passwd=" + WebUtility.UrlEncode(password) + "&uol=1&maxversion=" + m_version);
                JToken json = JObject.Parse(Encoding.UTF8.GetString(d));
                if (json["errorid"].ToString() != "0")
                {
                    m_LoginFailMsg = json["errmsg"].ToString();
                    logger.Warn("errorid != 0 , userid = " + m_userid + " login fail");
                    return false;
                }
                // The new password is kept only after the server accepts it, so a failed attempt
                // leaves the previous one in place.
                m_password = password;
                m_usersign = json["user"]["sign"].ToString();//网盘密匙
                m_id = json["user"]["userid"].ToString();//userid
                string[] c = { Convert.ToBase64String(Encoding.Default.GetBytes(m_userid)),
                            Convert.ToBase64String(Encoding.Default.GetBytes(m_password))};
                File.WriteAllLines(Environment.GetEnvironmentVariable("APPDATA") + "//enui", c);
                logger.Info("userid = " + m_userid + " login success");
            }
            catch
            {
                logger.Warn("login fail");
                m_LoginFailMsg = "服务器连接失败，请检查网络连接!";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 申请上传地址
        /// </summary>
        /// 


        public bool GetOSSUrl()
        {
            // Size and MD5 of max.zip are sent with the request, so ZipFile must have finished
            // successfully first; a missing file ends in the catch.
            try
            {
                //获取filesize值转化为string
                string filesize = getSize(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\max.zip").ToString();
                //获取md5值
                string md5 = getMD5ByMD5CryptoService(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\max.zip");
                //通过http获取ossUrl
                byte[] d = NetworkUtil.DownLoadData("http://3d.modelportal.example/project/get-upload-url.action?filename=max.zip&filesize=" + filesize + "&md5=" + md5 + "&sign=" + m_usersign + "&userid=" + m_id);
                JToken json = JObject.Parse(Encoding.UTF8.GetString(d));
                if (json["errorid"].ToString() != "0")
                {
                    m_errmsg = json["errmsg"].ToString();
                    m_taskState = true;
                    logger.Warn("get ossurl fail,errorid");
                    return false;
                }
                // "exist" equal to "1" means the server already has this archive: no upload URL is
                // stored and PutFileThread reports success without sending.
                if (json["exist"].ToString() == "1")
                {
                    MaxUploader.havefile = true;
                    logger.Info("get ossurl success,havefile");
                    return true;//有相同记录不用上传
                }
                m_ossurl = json["params"]["url"].ToString();
                MaxUploader.havefile = false;
                logger.Info("get ossurl success");
                return true;
            }
            catch
            {
                m_taskState = true;
                m_errmsg = "申请OSSURL失败";
                logger.Warn("get ossurl fail");
            }
            return false;
        }

        /// <summary>
        /// Resets progress and the done flag before starting the thread, so getThread2 reports
        /// running until the upload ends.
        /// </summary>
        public void putfile()
        {
            MaxUploader.m_pb = 0;
            MaxUploader.m_thread2 = false;
            Thread th = new Thread(new ThreadStart(this.PutFileThread));
            th.Start();
        }

        public void PutFileThread()
        {
            try
            {
                // The flag is consumed here, so a second putfile without a new GetOSSUrl does
                // upload.
                if (MaxUploader.havefile == true)
                {
                    MaxUploader.havefile = false;
                    MaxUploader.logger.Info("have file,not upload");
                    MaxUploader.m_isPutFileSuccess = true;
                    MaxUploader.m_thread2 = true;
                    return;
                }
                else
                    logger.Info("uploading!");

                // PutFile returns once the asynchronous PUT has started; the completion handler in
                // NetworkUtil sets the success and done flags, so this thread does not set
                // m_thread2 on this path.
                NetworkUtil.PutFile(MaxUploader.m_ossurl, Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\max.zip");
            }
            catch
            {
                // A failure to start the upload sets the same flags as a failed completion,
                // including the done flag the poller waits for.
                m_errmsg = "文件上传失败";
                logger.Warn("upload fail");
                m_taskState = true;
                havefile = false;
                m_isPutFileSuccess = false;
                m_thread2 = true;
            }
        }
        /// <summary>
        /// 用于上传返回给服务器
        /// </summary>
        /// <param name="proname"></param>
        /// <returns></returns>
        public bool getProname(string proname)
        {
            {
                // Rejects an empty name and any name containing a space, e.g. "my model"; on
                // success the name is stored for getH5Url.
                if (proname.Length == 0)
                {
                    m_errmsg = "项目名称不能为空";
                    return false;
                }
                else if (proname.IndexOf(" ") >= 0)
                {
                    m_errmsg = "项目名称不能有空格";
                    return false;
                }
                else
                    m_proname = proname;
                return true;
            }
        }


        /// <summary>
        /// Size and MD5 are computed before the try, so a missing max.zip throws to the caller
        /// instead of setting m_errmsg.
        /// </summary>
        public bool getH5Url()
        {
            //获取filesize值转化为string
            string filesize = getSize(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\max.zip").ToString();
            //获取md5值
            string md5 = getMD5ByMD5CryptoService(Environment.GetEnvironmentVariable("APPDATA") + "\\MaxUploadManager\\MaxSource\\max.zip");
            // The project name is URL-encoded; the other values go into the query as they are.
            string url = "http://3d.modelportal.example/project/finish-upload.action?filename=max.zip&filesize=" + filesize + "&md5=" + md5 + "&sign=" + m_usersign + "&userid=" + m_id + "&proname=" + WebUtility.UrlEncode(m_proname);
            try
            {
                byte[] d = NetworkUtil.DownLoadData(url);
                JToken json = JObject.Parse(Encoding.UTF8.GetString(d));
                if (json["errorid"].ToString() != "0")
                {
                    m_errmsg = json["errmsg"].ToString();
                    logger.Warn(m_errmsg);
                    m_taskState = true;
                    return false;
                }
                // On success the returned url is stored for H5Url; m_taskState is not touched on
                // this path.
                m_H5url = json["url"].ToString();
                logger.Info("get H5Url success!");
                return true;

            }
            catch
            {
                m_taskState = true;
                m_errmsg = "请求H5url失败!";
                logger.Warn("get H5url fail");
            }
            return false;
        }

        public string H5Url()
        {
            // Reading the URL also marks the task as finished.
            m_taskState = true;
            return m_H5url;
        }
        /// <summary>  
        /// 获取文件MD5 MD5CryptoServiceProvider  
        /// </summary>  
        /// <param name="path"></param>  
        /// <returns></returns>  
        public static string getMD5ByMD5CryptoService(string path)
        {
            // A missing file raises ArgumentException before any stream is opened.
            if (!File.Exists(path))
            {
                throw new ArgumentException(string.Format("<{0}>, 不存在", path));
            }

            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            // The 16-byte hash is formatted by BitConverter as upper-case pairs joined by dashes;
            // removing the dashes leaves 32 hex characters, e.g. "D4-1D-8C…" becomes "D41D8C…".
            string md5Result = BitConverter.ToString(md5Provider.ComputeHash(fileStream)).Replace("-", ""); //32位。  
            md5Provider.Clear();
            fileStream.Close();


            return md5Result;
        }
        public static long getSize(string path)
        {
            // Throws if the file does not exist, since FileInfo.Length needs an existing file.
            FileInfo fileInfo = new FileInfo(@path);
            return fileInfo.Length;
        }

        public string LoginFailMsg()
        {
            return m_LoginFailMsg;
        }

        public string GetErrorMsg()
        {
            return m_errmsg;//返回错误原因提示正确的到曲线对话框
        }



    }
}
