/*
 * The other part of frmZipViewer: LoadFileList finds the archive attachment, saves it into the
 * viewer's temporary folder as compressedFilePath and lists its entries through the zip
 * component's ListingFile event (zip_ListingFile).
 */
using System.IO;
using Interop.XceedZip;

namespace MessageLock.Forms
{
	internal partial class frmZipViewer
	{
        /// <summary>
        /// Takes the first attachment from attachmentIndex on that is a protected archive, or a
        /// .zip/.piz, and leaves attachmentIndex on it; false when there is none.
        /// </summary>
        private bool LoadFileList()
        {
            for (int i = attachmentIndex; i <= oMailItem.AttachmentCount; i++)
            {
                string name = Path.GetFileName(oMailItem.AttachmentName(i));
                string ext = Path.GetExtension(name).ToLower();
                if (ext != ".zip" && ext != ".piz" && !oMailItem.IsEncryptedMessageAttach(i))
                    continue;
                attachmentIndex = i;
                compressedFilePath = Path.Combine(tempFolder, name);
                oMailItem.AttachmentSaveAs(i, compressedFilePath);

                // A MessageLock layer is taken off a copy, whose zip is listed and then removed;
                // a wrong password leaves nothing to list (the copy goes with the viewer's folder).
                string listed = compressedFilePath;
                if (ext == ".aes" || ext == ".ml256" || ext == ".twofish")
                {
                    listed = Path.Combine(tempFolder, "list-" + name);
                    File.Copy(compressedFilePath, listed);
                    listed = new DecompressionEngine().DecryptFile(listed, oMailItem.SenderEmailAddress, false, ext == ".twofish" ? EncryptionType.Twofish : EncryptionType.AES);
                    if (listed == string.Empty) return true;
                }
                XceedZip zip = MessageLock.Classes.Utility.Helpers.CreateZipObject();
                zip.ListingFile += new _IXceedZipEvents_ListingFileEventHandler(zip_ListingFile);
                zip.ZipFilename = listed;
                zip.ListZipContents();
                zip.ListingFile -= new _IXceedZipEvents_ListingFileEventHandler(zip_ListingFile);
                if (listed != compressedFilePath && File.Exists(listed)) MessageLock.Utils.Files.Delete(listed);
                return true;
            }
            System.Windows.Forms.MessageBox.Show("This email does not contain any MessageLock attachments.");
            return false;
        }
	}
}
