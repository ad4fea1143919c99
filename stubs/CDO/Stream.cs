/*
 * Stands in for ADODB.Stream as returned by CDO.Message.GetStream: holds the bytes and writes
 * them with SaveToFile (adSaveCreateNotExist = 1 refuses an existing file, adSaveCreateOverWrite
 * = 2 replaces it).
 */
using System;
using System.IO;

namespace ADODB
{
    public class Stream : IDisposable
    {
        private byte[] _data;

        public Stream(byte[] data)
        {
            _data = data;
        }

        public void SaveToFile(string FileName, object Options)
        {
            if (Convert.ToInt32(Options) == 1 && File.Exists(FileName))
                throw new IOException("File already exists: " + FileName);
            File.WriteAllBytes(FileName, _data);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
