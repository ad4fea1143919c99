/*
 * Stand-in for the Ol* enumerations of Outlook's object model (msoutl.olb), with Outlook's values,
 * only the members the add-in and the stand-in use.
 */
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olPostItem = 6 }

    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }

    public enum OlSaveAsType { olTXT = 0, olRTF = 1, olTemplate = 2, olMSG = 3, olDoc = 4, olHTML = 5, olVCard = 6 }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderDrafts = 16
    }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }

    public enum OlUserPropertyType { olText = 1 }

    public enum OlAttachmentType { olByValue = 1 }

    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }

    public enum OlBusyStatus { olFree = 0, olTentative = 1, olBusy = 2, olOutOfOffice = 3 }

    public enum OlStoreType { olStoreUnicode = 1, olStoreANSI = 2, olStoreDefault = 3 }
}
