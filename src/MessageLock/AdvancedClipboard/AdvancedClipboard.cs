/*
 * Takes a snapshot of every format on the Windows clipboard as raw bytes, stores it on disk and
 * puts it back later. GetClipboard walks the formats and copies each global memory block into a
 * DataClip. SaveToFile writes each clip as XML to a numbered file (0.cli, 1.cli, …) so that
 * ReadFromFile can load them back in the same order. SetClipboard allocates a fresh global block
 * for each clip and hands it to the clipboard. ClipboardSaver uses these as a pair: its
 * constructor saves the clipboard and Dispose restores it, so code in a using block can overwrite
 * the clipboard for a while.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace MessageLock.AdvancedClipboard
{
    public class ClipboardHelper
    {
        /// <summary>
        /// The Win32 call only succeeds while the clipboard is open, which SetClipboard ensures
        /// before calling it.
        /// </summary>
        public static bool EmptyClipboard()
        {

            return Win32ClipboardAPI.EmptyClipboard();

        }

        /// <summary>
        /// Returns false only when the clipboard cannot be opened; otherwise it returns true,
        /// whatever each SetClipboardData call returns.
        /// </summary>
        public static bool SetClipboard(ReadOnlyCollection<DataClip> clipData)
        {

            if (Win32ClipboardAPI.OpenClipboard(IntPtr.Zero) == false)
                return false;

            // Clearing first drops every format not in clipData, so the clipboard ends up holding
            // exactly the saved set.
            EmptyClipboard();
            IEnumerator<DataClip> e = clipData.GetEnumerator();
            while (e.MoveNext())
            {

                DataClip clip = e.Current;
                // GMEM_MOVEABLE | GMEM_DDESHARE
                IntPtr hMem = Win32MemoryAPI.GlobalAlloc(0x2002u, clip.Size);
                IntPtr pMem = Win32MemoryAPI.GlobalLock(hMem);
                // An empty clip still gets a block and is registered, so its format survives a
                // round trip even with no bytes.
                if ((int)(uint)clip.Size > 0)
                {

                    Marshal.Copy(clip.Buffer, 0, pMem, clip.Buffer.GetLength(0));

                }
                Win32MemoryAPI.GlobalUnlock(hMem);
                // Once SetClipboardData succeeds, the system owns hMem, which is why the block is
                // not freed here.
                Win32ClipboardAPI.SetClipboardData(clip.Format, hMem);


            }

            // Closing lets other applications use the clipboard again.
            Win32ClipboardAPI.CloseClipboard();
            return true;

        }

        /// <summary>
        /// An existing folder with this name is deleted with its contents first, so files from an
        /// earlier, larger snapshot cannot be read back with this one. Files are named by position:
        /// three clips give 0.cli, 1.cli and 2.cli.
        /// </summary>
        public static void SaveToFile(ReadOnlyCollection<DataClip> clipData, string clipName)
        {

            IEnumerator<DataClip> e = clipData.GetEnumerator();
            int index = 0;

            if (Directory.Exists(clipName))
                Directory.Delete(clipName, true);

            DirectoryInfo di = Directory.CreateDirectory(clipName);

            while (e.MoveNext())
            {

                XmlSerializer serializer = new XmlSerializer(typeof(DataClip));
                using (StreamWriter sw = new StreamWriter(di.FullName + @"\" + index.ToString() + ".cli", false))
                {

                    serializer.Serialize(sw, e.Current);

                }

                index++;

            }


        }

        /// <summary>
        /// Counts the files and then opens 0.cli up to count−1, so the order matches the save
        /// order. The folder must hold only the files SaveToFile wrote, because an extra file makes
        /// the loop ask for a number that isn't there and Open throws. A missing folder gives an
        /// empty collection.
        /// </summary>
        private static ReadOnlyCollection<DataClip> ReadFromFile(string clipName)
        {

            List<DataClip> tempList = new List<DataClip>();

            if (Directory.Exists(clipName))
            {

                DirectoryInfo di = new DirectoryInfo(clipName);
                FileInfo[] fi = di.GetFiles();
                for (int i = 0; i < fi.GetLength(0); i++)
                {

                    XmlSerializer serializer = new XmlSerializer(typeof(DataClip));
                    FileInfo info = new FileInfo(di.FullName + @"\" + i.ToString() + ".cli");
                    using (FileStream fs = info.Open(FileMode.Open))
                    {

                        tempList.Add((DataClip)serializer.Deserialize(fs));

                    }

                }

            }

            return new ReadOnlyCollection<DataClip>(tempList);
        }

        public static void Serialize(string clipName)
        {

            ReadOnlyCollection<DataClip> clip = GetClipboard();
            SaveToFile(clip, clipName);

        }

        /// <summary>
        /// If the folder is missing, ReadFromFile yields nothing, so SetClipboard still empties the
        /// clipboard and returns true.
        /// </summary>
        public static bool Deserialize(string clipName)
        {

            ReadOnlyCollection<DataClip> clip = ReadFromFile(clipName);
            return SetClipboard(clip);

        }

        /// <summary>
        /// Returns an empty collection if the clipboard can't be opened. Otherwise it calls
        /// EnumClipboardFormats, starting from 0 and feeding back each result, until it returns 0.
        /// </summary>
        public static ReadOnlyCollection<DataClip> GetClipboard()
        {

            List<DataClip> returnList = new List<DataClip>();
            if ((Win32ClipboardAPI.OpenClipboard(IntPtr.Zero)) == false)
                return new ReadOnlyCollection<DataClip>(returnList);

            uint format = 0;
            while ((format = Win32ClipboardAPI.EnumClipboardFormats(format)) != 0)
            {

                string formatName = "0";
                // Formats up to 14 keep the name "0". Higher ones get their registered name, and
                // keep "0" when the lookup returns nothing.
                if (format > 14)
                {

                    StringBuilder name = new StringBuilder(100);
                    if (Win32ClipboardAPI.GetClipboardFormatName(format, name, 100) > 0)
                    {

                        formatName = name.ToString();

                    }

                }


                IntPtr handle = Win32ClipboardAPI.GetClipboardData(format);
                // A format that yields no handle is skipped and is not part of the snapshot.
                if (handle == IntPtr.Zero)
                    continue;
                UIntPtr gSize = Win32MemoryAPI.GlobalSize(handle);
                IntPtr pMem = Win32MemoryAPI.GlobalLock(handle);

                byte[] buffer;
                if ((int)(uint)gSize > 0)
                {

                    buffer = new byte[(int)(uint)gSize];
                    int sz = Convert.ToInt32(gSize.ToString());
                    Marshal.Copy(pMem, buffer, 0, sz);

                }
                else
                {

                    buffer = new byte[0];

                }
                Win32MemoryAPI.GlobalUnlock(handle);

                // The format name is stored with the clip but is not used by SetClipboard, which
                // restores by the format number alone.
                DataClip item = new DataClip(format, formatName, buffer);
                item.FormatName = formatName;
                returnList.Add(item);

            }


            Win32ClipboardAPI.CloseClipboard();
            return new ReadOnlyCollection<DataClip>(returnList);

        }

    }

    /// <summary>
    /// Use it in a using block. If saving fails with an I/O or access error, or there is no Win32
    /// clipboard (user32's entry points are missing, as under Mono), isSuccess stays false and
    /// Dispose does nothing, so whatever the block put on the clipboard stays there. Other
    /// exception types escape from the constructor.
    /// </summary>
    public class ClipboardSaver : IDisposable
    {
        private string filename = null;
        private bool isSuccess = false;

        public ClipboardSaver()
        {
            try
            {

                // A GUID name gives each saver its own folder under the temp path, so nested
                // savers don't overwrite each other's snapshot.
                filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                ClipboardHelper.Serialize(filename);
                isSuccess = true;
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (TypeLoadException)
            {
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (isSuccess == false)
            {
                return;
            }

            try
            {
                ClipboardHelper.Deserialize(filename);
                // The folder is deleted only after a restore that threw nothing.
                Directory.Delete(filename, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        #endregion
    }

    /// <summary>
    /// XmlSerializer needs the parameterless constructor and public read/write properties. Buffer
    /// is written as base64. Size has only a getter, so it is left out of the XML and is worked out
    /// again from Buffer after loading.
    /// </summary>
    [Serializable]
    public class DataClip
    {
        // Properties.
        private uint format;
        public uint Format
        {

            get { return format; }
            set { format = value; }

        }

        private string formatName;
        public string FormatName
        {

            get { return formatName; }
            set { formatName = value; }

        }

        private byte[] buffer;
        public byte[] Buffer
        {

            get { return buffer; }
            set { buffer = value; }

        }

        /// <summary>
        /// Nothing ever sets size to anything but 0, so Size is 0 whenever Buffer is null.
        /// </summary>
        private int size;
        public UIntPtr Size
        {

            get
            {
                if (buffer != null)
                {

                    return new UIntPtr(Convert.ToUInt32(buffer.GetLength(0)));

                }
                else
                {
                    return new UIntPtr(Convert.ToUInt32(size));
                }

            }


        }

        // Constructors.
        public DataClip(uint format, string formatName, byte[] buffer)
        {

            this.format = format;
            this.formatName = formatName;
            this.buffer = buffer;
            size = 0;
        }

        // This one is necessary for deserialization.
        public DataClip()
        {

        }

    }

}
