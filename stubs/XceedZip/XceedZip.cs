/*
 * Stands in for the interop view of the Xceed Zip Compression Library COM component (XceedZip.dll,
 * namespace Interop.XceedZip): the XceedZip interface, its IXceedZip members, its events as
 * _IXceedZipEvents_Event and the xcd* enums, as the add-in uses them. XceedZipClass does the work.
 */
using System;

namespace Interop.XceedZip
{
    public enum xcdError { xcdSuccess = 0, xcdWarningFilesSkipped, xcdErrorNothingToDo, xcdErrorZipFile, xcdErrorUserAbort }
    public enum xcdWarning { xcdWarningGeneral }
    public enum xcdEncryptionMethod { xcdEncryptionTraditional, xcdEncryptionAES }
    public enum xcdCompressionMethod { xcdCompressionNone = 0, xcdDeflated = 8, xcdBZip2 = 12 }
    /// <summary>Same values as System.IO.FileAttributes.</summary>
    [Flags]
    public enum xcdFileAttributes { xcdNormal = 0, xcdReadOnly = 1, xcdHidden = 2, xcdSystem = 4, xcdVolume = 8, xcdFolder = 16, xcdArchive = 32 }
    public enum xcdSkippingReason { xcdSkipNone, xcdSkipInvalidPassword }
    public enum xcdUnzipDestination { xcdUnzipToFolder, xcdUnzipToMemory }
    public enum xcdSfxStrings { xcdSfxCaption }
    public enum xcdSfxMessages { xcdSfxMessage1, xcdSfxMessage2, xcdSfxMessage3 }

    public delegate void _IXceedZipEvents_ListingFileEventHandler(string sFilename, string sComment, int lSize, int lCompressedSize,
        short nCompressionRatio, xcdFileAttributes xAttributes, int lCRC, DateTime dtLastModified, DateTime dtLastAccessed,
        DateTime dtCreated, xcdCompressionMethod xMethod, bool bEncrypted, int lDiskNumber, bool bExcluded, xcdSkippingReason xReason);
    public delegate void _IXceedZipEvents_UnzipPreprocessingFileEventHandler(string sFilename, string sComment, ref string sDestFilename,
        int lSize, int lCompressedSize, ref xcdFileAttributes xAttributes, int lCRC, ref DateTime dtLastModified,
        ref DateTime dtLastAccessed, ref DateTime dtCreated, xcdCompressionMethod xMethod, bool bEncrypted, ref string sPassword,
        int lDiskNumber, ref bool bExcluded, xcdSkippingReason xReason, bool bExisting, ref xcdUnzipDestination xDestination);
    public delegate void _IXceedZipEvents_FileStatusEventHandler(string sFilename, int lSize, int lCompressedSize,
        int lBytesProcessed, short nBytesPercent, short nCompressionRatio, bool bFileCompleted);
    public delegate void _IXceedZipEvents_GlobalStatusEventHandler(int lFilesTotal, int lFilesProcessed, int lFilesSkipped,
        short nFilesPercent, int lBytesTotal, int lBytesProcessed, int lBytesSkipped, short nBytesPercent, int lBytesOutput,
        short nCompressionRatio);
    public delegate void _IXceedZipEvents_ProcessCompletedEventHandler(int lFilesTotal, int lFilesProcessed, int lFilesSkipped,
        int lBytesTotal, int lBytesProcessed, int lBytesSkipped, int lBytesOutput, short nCompressionRatio, xcdError xResult);
    public delegate void _IXceedZipEvents_InvalidPasswordEventHandler(string sFilename, ref string sNewPassword, ref bool bRetry);
    public delegate void _IXceedZipEvents_WarningEventHandler(string sFilename, xcdWarning xWarning);
    public delegate void _IXceedZipEvents_ZipCommentEventHandler(ref string sComment);

    public interface IXceedZip
    {
        string ZipFilename { get; set; }
        /// <summary>Files to zip, separated by '|' or line breaks.</summary>
        string FilesToProcess { get; set; }
        string UnzipToFolder { get; set; }
        string EncryptionPassword { get; set; }
        xcdEncryptionMethod EncryptionMethod { get; set; }
        int EncryptionStrength { get; set; }
        xcdCompressionMethod CompressionMethod { get; set; }
        string SfxBinaryModule { get; set; }
        string SfxIconFilename { get; set; }
        string SfxExecuteAfter { get; set; }
        bool Abort { get; set; }
        void set_SfxStrings(xcdSfxStrings xIndex, string sValue);
        void set_SfxMessages(xcdSfxMessages xIndex, string sValue);
        void License(string sLicense);
        xcdError Zip();
        xcdError Unzip();
        xcdError ListZipContents();
    }

    public interface _IXceedZipEvents_Event
    {
        event _IXceedZipEvents_ListingFileEventHandler ListingFile;
        event _IXceedZipEvents_UnzipPreprocessingFileEventHandler UnzipPreprocessingFile;
        event _IXceedZipEvents_FileStatusEventHandler FileStatus;
        event _IXceedZipEvents_GlobalStatusEventHandler GlobalStatus;
        event _IXceedZipEvents_ProcessCompletedEventHandler ProcessCompleted;
        event _IXceedZipEvents_InvalidPasswordEventHandler InvalidPassword;
        event _IXceedZipEvents_WarningEventHandler Warning;
        event _IXceedZipEvents_ZipCommentEventHandler ZipComment;
    }

    public interface XceedZip : IXceedZip, _IXceedZipEvents_Event
    {
    }
}
