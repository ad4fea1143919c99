/*
 * Read-only text box for notices: it never takes the focus, so it shows no caret, and it drops
 * the mouse clicks that would select text.
 */
using System.Windows.Forms;

namespace MessageLock.Forms.Controls
{
    public class UnselectableEditBox : TextBox
    {
        private const int WM_SETFOCUS = 0x0007;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONDBLCLK = 0x0203;

        public UnselectableEditBox()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SETFOCUS || m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONDBLCLK)
                return;
            base.WndProc(ref m);
        }
    }
}
