/*
 * Values shared by the whole add-in: the preferences loaded at start, the texts put into archives
 * and decrypted messages, the name template of self-extracting archives and the attachment types
 * Outlook blocks as unsafe. Callers write both Const and Utility.Const, so both names are made
 * global here.
 */
global using Const = MessageLock.Classes.Utility.Const;
global using Utility = MessageLock.Classes.Utility;
using System;

// The tests (assembly Tests) reach the add-in's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace MessageLock.Classes.Utility
{
    internal static class Const
    {
        /// <summary>
        /// Null until the add-in's start creates it and calls LoadPreferences.
        /// </summary>
        internal static Preferences preferences;

        internal static string ZIP_COMMENT
        {
            get { return Resources.strZipComment; }
        }

        internal static string MESSAGELOCK_DECRYPTION_NOTE
        {
            get { return Resources.strDecryptionNote; }
        }

        /// <summary>
        /// {0} is the sender address. The ".zip" is turned into ".exe" for the self-extracting form,
        /// which then reads Secure-Message-from-{0}.exe as Strings.ValidateSFXName expects.
        /// </summary>
        internal const string sfxNamingTemplate = "Secure-Message-from-{0}.zip";

        /// <summary>
        /// Attachment types Outlook blocks (Level 1); such files travel inside unsafeattachment.zip.
        /// </summary>
        private static readonly string[] unsafeExtensions = {
            ".ade", ".adp", ".app", ".asp", ".bas", ".bat", ".cer", ".chm", ".cmd", ".cnt", ".com", ".cpl",
            ".crt", ".csh", ".der", ".exe", ".fxp", ".gadget", ".hlp", ".hpj", ".hta", ".inf", ".ins", ".isp",
            ".its", ".js", ".jse", ".ksh", ".lnk", ".mad", ".maf", ".mag", ".mam", ".maq", ".mar", ".mas",
            ".mat", ".mau", ".mav", ".maw", ".mda", ".mdb", ".mde", ".mdt", ".mdw", ".mdz", ".msc", ".msh",
            ".msh1", ".msh2", ".mshxml", ".msh1xml", ".msh2xml", ".msi", ".msp", ".mst", ".ops", ".osd",
            ".pcd", ".pif", ".plg", ".prf", ".prg", ".ps1", ".ps1xml", ".ps2", ".ps2xml", ".psc1", ".psc2",
            ".pst", ".reg", ".scf", ".scr", ".sct", ".shb", ".shs", ".tmp", ".url", ".vb", ".vbe", ".vbp",
            ".vbs", ".vsmacros", ".vsw", ".ws", ".wsc", ".wsf", ".wsh", ".xnk" };

        /// <summary>
        /// extension keeps its dot, as Path.GetExtension returns it; case does not matter.
        /// </summary>
        internal static bool isExcludedExtension(string extension)
        {
            return Array.IndexOf(unsafeExtensions, extension.ToLower()) >= 0;
        }
    }
}
