/*
 * Stands in for CodeIntellects.Office2003Controls.Office2003HeaderSub, a third-party titled panel
 * in the Office 2003 look: a caption strip with TitleText in TitleFont across its top, over the
 * content, which the pages dock to fill the whole panel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CodeIntellects.Office2003Controls
{
    public class Office2003HeaderSub : Panel
    {
        private readonly Label title = new Label();

        public Office2003HeaderSub()
        {
            title.BackColor = Color.FromArgb(158, 190, 245);
            title.TextAlign = ContentAlignment.MiddleLeft;
            title.SetBounds(0, 0, Width, Font.Height + 6);
            // Added first, so it stays on top of the content the pages add after it.
            Controls.Add(title);
        }

        public string TitleText
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public Font TitleFont
        {
            get { return title.Font; }
            set { title.Font = value; title.Height = value.Height + 6; }
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            title.Width = Width;
        }
    }
}
