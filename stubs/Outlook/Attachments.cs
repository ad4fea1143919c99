/*
 * Stand-in for Outlook's Attachments and Attachment: by-value attachments whose content is read
 * when added and stored under the item's attachments/ directory when it is saved.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    public class Attachments : IEnumerable
    {
        private readonly MailItem item;
        internal readonly List<Attachment> list = new List<Attachment>();

        internal Attachments(MailItem item)
        {
            this.item = item;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public Attachment this[object Index]
        {
            get { return list[(int)Index - 1]; }
        }

        /// <summary>
        /// Source is a file path, read now; DisplayName names the attachment.
        /// </summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            string path = (string)Source;
            Attachment a = new Attachment(Path.GetFileName(path), File.ReadAllBytes(path));
            if (DisplayName is string)
                a.DisplayName = (string)DisplayName;
            list.Add(a);
            item.RaiseComEvent(MailItem.EventsIID, 0xf00b, a);
            return a;
        }

        public void Remove(int Index)
        {
            list.RemoveAt(Index - 1);
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class Attachment
    {
        /// <summary>
        /// MAPI fields of the attachment (e.g. its content id) set by the Redemption stand-in.
        /// </summary>
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();

        internal Attachment(string fileName, byte[] data)
        {
            FileName = fileName;
            DisplayName = fileName;
            Data = data;
        }

        public string FileName { get; set; }
        public string DisplayName { get; set; }
        public byte[] Data { get; set; }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, Data);
        }
    }
}
