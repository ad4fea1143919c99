/*
 * The outbound prompt asked once for a message with several recipients: the same settings as
 * frmOutboundPasswordLight, with the group texts and nothing stored for an address.
 */
namespace MessageLock.Forms
{
    public class frmGropPasswordLight : frmOutboundPasswordLight
    {
        public frmGropPasswordLight() : base("")
        {
            Text = Resources.GROUP_PASSWORD_HEADER_TEXT;
            uxText.Text = Resources.GROUP_PASSWORD_WARNING_TEXT;
            uxStore.Checked = uxStore.Visible = false;
        }
    }
}
