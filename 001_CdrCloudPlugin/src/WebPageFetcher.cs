/*
 * Downloads a URL with a plain GET and returns the response body as a UTF-8 string.
 */
using System.IO;
using System.Net;
using System.Text;

namespace CdrCloudPlugin
{
    public class WebPageFetcher
    {
        static WebPageFetcher()
        {
            // Runs once before the first Get and raises the per-host connection limit for the
            // whole process.
            ServicePointManager.DefaultConnectionLimit = 512;//最大并发连接数
        }

        public static string Get(string url)
        {
            string result = "";

            // request
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Proxy is set to null next, so the request goes out directly and ignores the system
            // proxy settings.
            request.Method = "GET";

            // proxy
            request.Proxy = null;

            // response
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // response stream
                Stream stream = response.GetResponseStream();
                StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                // A non-success HTTP status makes GetResponse throw WebException before this
                // point; the body is decoded as UTF-8 whatever charset the server declares.
                result = streamReader.ReadToEnd();
                streamReader.Close();
            }

            return result;
        }
    }
}
