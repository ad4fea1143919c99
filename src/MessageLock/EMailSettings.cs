/*
 * Holds three per-message flags, all off by default: encrypt the message, compress attachments,
 * and encrypt attachments.
 */
namespace MessageLock
{
    public class EMailSettings
    {
        bool bEncryptMessage = false;      	// encrypt message             
        public bool EncryptMessage
        {
            get{return bEncryptMessage;}
            set{bEncryptMessage = value;}
        }
        bool bCompressAttachments = false;     	// compress/zip email attachments 
        public bool CompressAttachments
        {
            get{return bCompressAttachments;}
            set{bCompressAttachments = value;}
        }
        bool bEncryptAttachments = false;		// encrypt email attachments       
        public bool EncryptAttachments
        {
            get {return bEncryptAttachments;}
            set { bEncryptAttachments = value;}
        }

        public bool AnyOperations
        {
            // True when at least one flag is set, so settings that are all false mean there is
            // nothing to do.
            get { return bEncryptMessage || bCompressAttachments || bEncryptAttachments;}
        }
    }
}
