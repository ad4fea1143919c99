/*
 * Modal question asked before an encrypted send to several recipients: one email for all of them,
 * one email per recipient (each with its own password), or cancel the send.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms
{
    public class frmGroupMailAsk : Form
    {
        /// <summary>
        /// Cancel is the first member and so the enum's default (zero) value; an uninitialised
        /// answer therefore also means cancel the send.
        /// </summary>
        public enum GroupEmailAskAnswers
        {
            Cancel,
            OneEmailForAll,
            OneEmailPerRecipient
        }

        private Label lblQuestion;
        private Button btnOneForAll;
        private Button btnPerRecipient;
        private Button btnCancel;

        /// <summary>
        /// Closing the window any other way than the two send buttons answers Cancel.
        /// </summary>
        public static GroupEmailAskAnswers AskForGroup()
        {
            // The using block disposes the form once the answer has been taken from the
            // DialogResult.
            using (frmGroupMailAsk frm = new frmGroupMailAsk())
            {
                DialogResult res = frm.ShowDialog();
                // Yes and No only carry the two send choices. They are assigned to btnOneForAll
                // and btnPerRecipient in the constructor, so changing either button's DialogResult
                // changes this mapping. Example: clicking "One email per recipient" closes the
                // form with No and returns OneEmailPerRecipient.
                if (res == DialogResult.Yes) return GroupEmailAskAnswers.OneEmailForAll;
                if (res == DialogResult.No) return GroupEmailAskAnswers.OneEmailPerRecipient;
                // The Cancel button, Escape, the close box and any other result all end up here.
                return GroupEmailAskAnswers.Cancel;
            }
        }

        public frmGroupMailAsk()
        {
            this.lblQuestion = new Label();
            this.btnOneForAll = new Button();
            this.btnPerRecipient = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblQuestion.Location = new Point(12, 12);
            this.lblQuestion.Size = new Size(396, 48);
            this.lblQuestion.Text = "This message has several recipients. Send one encrypted email to all of them, or a separate email to each recipient with that recipient's password?";
            this.btnOneForAll.Name = "btnOneForAll";
            this.btnOneForAll.Location = new Point(12, 70);
            this.btnOneForAll.Size = new Size(130, 25);
            this.btnOneForAll.Text = "One email for all";
            this.btnOneForAll.DialogResult = DialogResult.Yes;
            this.btnPerRecipient.Name = "btnPerRecipient";
            this.btnPerRecipient.Location = new Point(148, 70);
            this.btnPerRecipient.Size = new Size(170, 25);
            this.btnPerRecipient.Text = "One email per recipient";
            this.btnPerRecipient.DialogResult = DialogResult.No;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Location = new Point(324, 70);
            this.btnCancel.Size = new Size(84, 25);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            // Enter picks one email for all, while Escape goes to btnCancel and so to Cancel.
            this.AcceptButton = this.btnOneForAll;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(420, 107);
            this.Controls.AddRange(new Control[] { this.lblQuestion, this.btnOneForAll, this.btnPerRecipient, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = "MessageLock";
            this.ResumeLayout(false);
        }
    }
}
