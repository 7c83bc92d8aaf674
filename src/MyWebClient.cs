/*
 * Extends WebClient so that each request it creates uses one configurable timeout.
 */
using System;
using System.Net;

namespace MaxServer
{
    class MyWebClient : WebClient
    {
        public int Timeout { get; set; }
        /// <summary>
        /// The default is 6000 * 500 = 3,000,000 milliseconds, which is 50 minutes.
        /// </summary>
        public MyWebClient(int timeout = 6000 * 500)
        {
            Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var result = (HttpWebRequest)base.GetWebRequest(address);
            // The same value limits both getting a response and each read or write on the stream,
            // so a slow upload is cut off only after the full period.
            result.Timeout = Timeout;
            result.ReadWriteTimeout = Timeout;
            return result;
        }
    }
}
