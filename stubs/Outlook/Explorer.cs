/*
 * Stand-in for Outlook's Explorer (the main window): its CommandBars ("Menu Bar", "Standard") and
 * CurrentFolder, whose change raises ExplorerEvents BeforeFolderSwitch (0xF003, ref Cancel) and
 * FolderSwitch (0xF002); Close (0xF008) is raised when the host quits.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using Microsoft.Office.Core;

    public class Explorer : ConnectionPointContainer
    {
        public const string EventsIID = "0006304F-0000-0000-C000-000000000046";

        private readonly CommandBarsClass commandBars = new CommandBarsClass();
        private MAPIFolder currentFolder;

        internal Explorer(MAPIFolder folder)
        {
            currentFolder = folder;
            commandBars.Add("Menu Bar", MsoBarPosition.msoBarMenuBar, true, false);
            commandBars.Add("Standard", MsoBarPosition.msoBarTop, false, false);
        }

        public CommandBars CommandBars
        {
            get { return commandBars; }
        }

        public MAPIFolder CurrentFolder
        {
            get { return currentFolder; }
            set
            {
                if ((bool)RaiseComEvent(EventsIID, 0xf003, value, false)[1])
                    return;
                currentFolder = value;
                RaiseComEvent(EventsIID, 0xf002);
            }
        }
    }
}
