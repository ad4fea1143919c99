/*
 * Posts a recipient address, info text and account credentials as a URL-encoded form to the
 * service, and turns the reply into a success flag plus a data string. The reply is read as
 * CRLF-separated lines. A leading "OK" means success, and in either case the second line is
 * returned through data.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Net;
using log4net;
using System.IO;

namespace WelneVik.Impl
{
    internal class SendRequestLogic
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SendRequestLogic));

        public static bool SendRequest(string recptEmail, string info, bool sendEmail,
            string username,string password, ref string data)
        {
            try
            {
                WebRequest request = WebRequest.Create(SendParams.HOST + "Service/SendInfoRequest");
                request.Method = "POST";

                // Each value is percent-escaped, while sendEmail goes in through bool.ToString, so
                // as True or False.
                string postData = string.Format("RecipientEmail={0}&SendEmail={1}&Info={2}&username={3}&password={4}",
                    EncodeFormValue(recptEmail), sendEmail, EncodeFormValue(info),
                    EncodeFormValue(username), EncodeFormValue(password));
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;

                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                WebResponse response = request.GetResponse();
                string statusDesc = ((HttpWebResponse)response).StatusDescription;

                dataStream = response.GetResponseStream();

                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();

                reader.Close();
                dataStream.Close();
                response.Close();


                // If the reply has fewer than two non-empty lines, parts[1] throws and the catch
                // below returns false with the exception text.
                string[] parts = responseFromServer.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (responseFromServer.StartsWith("OK"))
                {
                    data = parts[1];
                    return true;
                }
                else
                {
                    data = parts[1];
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                data = ex.Message;
                return false;
            }
        }

        private static string EncodeFormValue(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }
    }
}
