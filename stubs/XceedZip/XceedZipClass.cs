/*
 * Stands in for the Xceed Zip COM component's creatable class (XceedZipClass), handing the work on
 * to DotNetZip: Zip adds FilesToProcess (by file name, no folders) to ZipFilename, encrypted when
 * EncryptionPassword is set (traditional or WinZip AES 128/256); Unzip extracts every entry into
 * UnzipToFolder; ListZipContents reports each entry. They raise the component's events on the
 * caller's thread and return an xcdError instead of throwing. The self-extractor (Sfx*) needs
 * Xceed's SFX module, which isn't here: those settings are accepted and not used.
 */
using System;
using System.IO;
using Ionic.Zip;
using Ionic.Zlib;

namespace Interop.XceedZip
{
    public class XceedZipClass : XceedZip
    {
        public string ZipFilename { get; set; }
        public string FilesToProcess { get; set; }
        public string UnzipToFolder { get; set; }
        public string EncryptionPassword { get; set; }
        public xcdEncryptionMethod EncryptionMethod { get; set; }
        public int EncryptionStrength { get; set; }
        public xcdCompressionMethod CompressionMethod { get; set; } = xcdCompressionMethod.xcdDeflated;
        public string SfxBinaryModule { get; set; }
        public string SfxIconFilename { get; set; }
        public string SfxExecuteAfter { get; set; }
        /// <summary>Set from an event handler to stop the running Unzip.</summary>
        public bool Abort { get; set; }

        public event _IXceedZipEvents_ListingFileEventHandler ListingFile;
        public event _IXceedZipEvents_UnzipPreprocessingFileEventHandler UnzipPreprocessingFile;
        public event _IXceedZipEvents_FileStatusEventHandler FileStatus;
        public event _IXceedZipEvents_GlobalStatusEventHandler GlobalStatus;
        public event _IXceedZipEvents_ProcessCompletedEventHandler ProcessCompleted;
        public event _IXceedZipEvents_InvalidPasswordEventHandler InvalidPassword;
        public event _IXceedZipEvents_WarningEventHandler Warning;
        public event _IXceedZipEvents_ZipCommentEventHandler ZipComment;

        public void set_SfxStrings(xcdSfxStrings xIndex, string sValue) { }
        public void set_SfxMessages(xcdSfxMessages xIndex, string sValue) { }

        /// <summary>The stand-in needs no licence key and checks none.</summary>
        public void License(string sLicense) { }

        /// <summary>
        /// Only Unzip reads Abort here, so Zip runs to the end whatever a handler sets, unlike the
        /// component, where Abort also stops zipping.
        /// </summary>
        public xcdError Zip()
        {
            string[] files = (FilesToProcess ?? "").Split(new[] { '|', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (files.Length == 0) return Completed(0, 0, 0, 0, 0, xcdError.xcdErrorNothingToDo);
            int saved = 0;
            long bytesTotal = 0, bytesDone = 0;
            foreach (string file in files) bytesTotal += new FileInfo(file).Length;
            try
            {
                using (ZipFile zip = File.Exists(ZipFilename) ? ZipFile.Read(ZipFilename) : new ZipFile())
                {
                    if (!string.IsNullOrEmpty(EncryptionPassword))
                    {
                        zip.Password = EncryptionPassword;
                        zip.Encryption = EncryptionMethod == xcdEncryptionMethod.xcdEncryptionTraditional ? EncryptionAlgorithm.PkzipWeak
                            : EncryptionStrength == 128 ? EncryptionAlgorithm.WinZipAes128 : EncryptionAlgorithm.WinZipAes256;
                    }
                    // xcdBZip2 gets DotNetZip's default Deflate level here, unlike the component,
                    // which writes BZip2 entries for it; only xcdCompressionNone changes the
                    // result.
                    zip.CompressionLevel = CompressionMethod == xcdCompressionMethod.xcdCompressionNone ? CompressionLevel.None : CompressionLevel.Default;
                    foreach (string file in files) zip.UpdateFile(file, "");
                    string comment = zip.Comment ?? "";
                    if (ZipComment != null) ZipComment(ref comment);
                    zip.Comment = comment;
                    zip.SaveProgress += (sender, e) =>
                    {
                        if (e.EventType != ZipProgressEventType.Saving_AfterWriteEntry) return;
                        bytesDone += e.CurrentEntry.UncompressedSize;
                        Status(e.CurrentEntry, e.EntriesTotal, ++saved, 0, bytesTotal, bytesDone);
                    };
                    zip.Save(ZipFilename);
                }
            }
            catch (Exception ex) when (ex is ZipException || ex is IOException)
            {
                return Completed(files.Length, saved, 0, bytesTotal, bytesDone, xcdError.xcdErrorZipFile);
            }
            return Completed(files.Length, saved, 0, bytesTotal, bytesDone, xcdError.xcdSuccess);
        }

        public xcdError Unzip()
        {
            Abort = false;
            int total = 0, processed = 0, skipped = 0;
            long bytesTotal = 0, bytesDone = 0;
            try
            {
                using (ZipFile zip = ZipFile.Read(ZipFilename))
                {
                    total = zip.Count;
                    foreach (ZipEntry entry in zip) bytesTotal += entry.UncompressedSize;
                    foreach (ZipEntry entry in zip)
                    {
                        if (entry.IsDirectory) { processed++; continue; }
                        string dest = entry.FileName, password = EncryptionPassword;
                        xcdFileAttributes attributes = (xcdFileAttributes)entry.Attributes;
                        DateTime modified = entry.LastModified, accessed = entry.AccessedTime, created = entry.CreationTime;
                        bool excluded = false;
                        xcdUnzipDestination destination = xcdUnzipDestination.xcdUnzipToFolder;
                        if (UnzipPreprocessingFile != null)
                            UnzipPreprocessingFile(entry.FileName, entry.Comment, ref dest, (int)entry.UncompressedSize, (int)entry.CompressedSize,
                                ref attributes, entry.Crc, ref modified, ref accessed, ref created, (xcdCompressionMethod)(int)entry.CompressionMethod,
                                entry.UsesEncryption, ref password, 0, ref excluded, xcdSkippingReason.xcdSkipNone,
                                File.Exists(Path.Combine(UnzipToFolder, dest)), ref destination);
                        // Changes that the handler makes to the attributes, the three dates or
                        // xDestination are not applied, and the entry is still written as a file
                        // under UnzipToFolder, whereas the component honours them,
                        // xcdUnzipToMemory included.
                        if (Abort) return Completed(total, processed, skipped, bytesTotal, bytesDone, xcdError.xcdErrorUserAbort);
                        if (excluded) { skipped++; continue; }

                        string target = Path.Combine(UnzipToFolder, dest);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        bool retry = true;
                        while (retry)
                        {
                            retry = false;
                            try
                            {
                                using (FileStream output = File.Create(target)) entry.ExtractWithPassword(output, password);
                                processed++;
                                bytesDone += entry.UncompressedSize;
                            }
                            catch (ZipException) when (entry.UsesEncryption)
                            {
                                // A wrong or missing password: the handler may give a new one to retry with, which then
                                // also serves the entries that follow.
                                File.Delete(target);
                                string newPassword = "";
                                if (InvalidPassword != null) InvalidPassword(entry.FileName, ref newPassword, ref retry);
                                if (Abort) return Completed(total, processed, skipped, bytesTotal, bytesDone, xcdError.xcdErrorUserAbort);
                                if (retry) password = EncryptionPassword = newPassword;
                                else skipped++;
                            }
                        }
                        Status(entry, total, processed, skipped, bytesTotal, bytesDone);
                    }
                }
            }
            catch (Exception ex) when (ex is ZipException || ex is IOException)
            {
                return Completed(total, processed, skipped, bytesTotal, bytesDone, xcdError.xcdErrorZipFile);
            }
            return Completed(total, processed, skipped, bytesTotal, bytesDone, skipped > 0 ? xcdError.xcdWarningFilesSkipped : xcdError.xcdSuccess);
        }

        public xcdError ListZipContents()
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(ZipFilename))
                {
                    foreach (ZipEntry e in zip)
                        if (ListingFile != null)
                            ListingFile(e.FileName, e.Comment, (int)e.UncompressedSize, (int)e.CompressedSize, (short)e.CompressionRatio,
                                (xcdFileAttributes)e.Attributes, e.Crc, e.LastModified, e.AccessedTime, e.CreationTime,
                                (xcdCompressionMethod)(int)e.CompressionMethod, e.UsesEncryption, 0, false, xcdSkippingReason.xcdSkipNone);
                }
            }
            catch (Exception ex) when (ex is ZipException || ex is IOException)
            {
                return xcdError.xcdErrorZipFile;
            }
            return xcdError.xcdSuccess;
        }

        private void Status(ZipEntry entry, int total, int processed, int skipped, long bytesTotal, long bytesDone)
        {
            // FileStatus is raised once per entry, after the entry is finished and with all its
            // bytes counted; the component also raises it while a file is in progress.
            if (FileStatus != null)
                FileStatus(entry.FileName, (int)entry.UncompressedSize, (int)entry.CompressedSize, (int)entry.UncompressedSize, 100,
                    (short)entry.CompressionRatio, true);
            if (GlobalStatus != null)
                GlobalStatus(total, processed, skipped, Percent(processed + skipped, total), (int)bytesTotal, (int)bytesDone, 0,
                    Percent(bytesDone, bytesTotal), (int)bytesDone, 0);
        }

        private xcdError Completed(int total, int processed, int skipped, long bytesTotal, long bytesDone, xcdError result)
        {
            // The bytes-skipped and compression-ratio arguments are always 0 here, where the
            // component reports real figures.
            if (ProcessCompleted != null)
                ProcessCompleted(total, processed, skipped, (int)bytesTotal, (int)bytesDone, 0, (int)bytesDone, 0, result);
            return result;
        }

        private static short Percent(long part, long whole)
        {
            return (short)(whole == 0 ? 100 : part * 100 / whole);
        }
    }
}
