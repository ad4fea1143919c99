/*
 * Saves a web page as an MHT file, using a CDO message wrapped through COMWrapper to build the
 * MIME body.
 */
using log4net;
using ManagedOffice;

namespace MessageLock
{
    public static class  MIMEConverter
    {
        public static bool SaveWebPageToMHTFile(string url, string filePath)
        {
            bool success = false;
            try
            {                
                using (Message message = (Message)COMWrapper.CreateInstance(typeof(Message)))
                {
                    message.MimeFormatted = true;
                    // CreateMHTMLBody fetches the page at url and embeds its resources.
                    message.CreateMHTMLBody(url, CdoMHTMLFlags.cdoSuppressNone, "", "");
                    using (Stream stream = message.GetStream())
                    {
                        stream.SaveToFile(filePath, SaveOptionsEnum.adSaveCreateOverWrite);
                        stream.Close();
                        success = true;
                    }
                }
            }
            catch
            {               
              throw;
            }
            // Any exception is rethrown, so callers see failures as exceptions rather than as a
            // false result.
            return success;
        }
    }
}
