/*
 * Sends a JSON string as a UTF-8 POST body and returns the response body, read as UTF-8 text.
 */
using System.Text;
using System.IO;
using System.Net;

namespace CdrCloudPlugin
{
    public class HttpRequestUtil
    {
        public static string PostJson(string url, string json)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Applies to getting the request stream and the response; a timeout or a non-success
            // status throws WebException to the caller.
            request.Timeout = 8000; // ms
            request.Method = "POST";
            // A null Proxy sends the request directly, bypassing the system proxy settings.
            request.Proxy = null;
            request.ContentType = "application/json;charset=utf-8";
            //设置Post数据
            byte[] postData = Encoding.UTF8.GetBytes(json);
            using (Stream stream = request.GetRequestStream())
            { 
                //发送数据
                stream.Write(postData, 0, postData.Length);
            }
            //获取响应结果
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Stream responseStream = response.GetResponseStream();
                //解析响应
                StreamReader responseStreamReader = new StreamReader(responseStream, Encoding.UTF8);
                string jsonText = responseStreamReader.ReadToEnd();
                responseStreamReader.Close();
                return jsonText;
            }
        }
    }
}
