using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PortalServer;

namespace MaxServer.Tests
{
    /// <summary>
    /// Starts the portal stand-in on a free port with the accounts alice:secret and
    /// MixedUser:MixedPassword, and sends the library's requests to it as their proxy.
    /// </summary>
    public abstract class PortalTest : AppDataTest, IDisposable
    {
        // A user name and password with characters that a query string treats as its own.
        protected const string MixedUser = "a+b@mail.example", MixedPassword = "p&s+w#1";
        readonly Portal portal;

        protected PortalTest()
        {
            int port = FreePort();
            portal = new Portal(port, new[] { "alice:secret", MixedUser + ":" + MixedPassword });
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            portal.Stop();
        }

        protected static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        protected void LoginAsAlice()
        {
            Uploader.username("alice");
            if (!Uploader.Login("secret"))
            {
                throw new InvalidOperationException(Uploader.LoginFailMsg());
            }
        }

        /// <summary>
        /// Saves a scene where the host saves it and zips it into max.zip.
        /// </summary>
        protected void CollectAndZip(string scene)
        {
            File.WriteAllText(Uploader.GetSavePath(), scene);
            Zip();
        }

        /// <summary>
        /// Asks for an upload address and uploads max.zip, as the host does after zipping.
        /// </summary>
        protected bool Upload()
        {
            if (!Uploader.GetOSSUrl())
            {
                return false;
            }
            Uploader.putfile();
            while (Uploader.getThread2())
            {
                Thread.Sleep(20);
            }
            return Uploader.isPutFileSuccess();
        }
    }
}
