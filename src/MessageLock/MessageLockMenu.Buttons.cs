/*
 * The other part of MessageLockMenu, for explorers without a ribbon (Outlook before 2010): the
 * constructor puts a MessageLock button on the explorer's Standard bar and a MessageLock menu on
 * its menu bar (options, secure inbox download, buy), and hooks their Click events to the
 * handlers; Dispose unhooks them and deletes the button and the menu.
 */
using System;
using Microsoft.Office.Core;

namespace MessageLock
{
    public partial class MessageLockMenu
    {
        private CommandBarPopup menuML;

        public MessageLockMenu(CommandBars commandBars)
        {
            Log.Debug("MessageLockMenu.ctor");
            btnMLStandard = MailItemButtonHelperCommon.CreateButton(commandBars["Standard"].Controls, "MessageLock", Resources.strButtonOptionToollTip, MsoButtonStyle.msoButtonCaption, "1");

            menuML = (CommandBarPopup)commandBars.ActiveMenuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
            menuML.Caption = "MessageLock";
            btnMLTools = MailItemButtonHelperCommon.CreateButton(menuML.Controls, "Options...", Resources.strButtonOptionToollTip, MsoButtonStyle.msoButtonCaption, "1");
            btnSolterexReceiveMessages = MailItemButtonHelperCommon.CreateButton(menuML.Controls, Resources.strSolterexReceiveMessages, Resources.strSolterexReceiveMessages, MsoButtonStyle.msoButtonCaption, "12");
            btnMlBuy = MailItemButtonHelperCommon.CreateButton(menuML.Controls, "Buy", Resources.strButtonBuyToollTip, MsoButtonStyle.msoButtonCaption, "11");

            btnMLStandard.Click += btnMLStandard_Click;
            btnMLTools.Click += btnMLStandard_Click;
            btnSolterexReceiveMessages.Click += btnSolterexReceiveMessages_Click;
            btnMlBuy.Click += btnMlBuy_Click;
        }

        public void Dispose()
        {
            Log.Debug("MessageLockMenu.Dispose");
            btnMLStandard.Click -= btnMLStandard_Click;
            btnMLTools.Click -= btnMLStandard_Click;
            btnSolterexReceiveMessages.Click -= btnSolterexReceiveMessages_Click;
            btnMlBuy.Click -= btnMlBuy_Click;
            // Deleting the menu deletes the three buttons on it.
            btnMLStandard.Delete(true);
            menuML.Delete(true);
            ManagedOffice.COMWrapper.Release(btnMLStandard);
            ManagedOffice.COMWrapper.Release(menuML);
        }
    }
}
