/*
 * Lists the recipient addresses from the shared preferences that are never compressed, and lets
 * the user edit them in a grid while duplicate addresses are refused. Load rebinds the grid to the
 * preferences list. Only email-address cells are validated on commit.
 */
using System;
using System.Windows.Forms;

namespace MessageLock.Forms.PreferencesTabs
{
    public partial class tabExludedAddresses : UserControl
    {
        public tabExludedAddresses()
        {
            InitializeComponent();
        }

        private void tabExludedAddresses_Load(object sender, EventArgs e)
        {
            try
            {
                // When the list is missing, or the lookup throws, the grid keeps its designer
                // dataset binding.
                if (Const.preferences.ExcludedEmails != null)
                {
                    excludedEmailsBindingSource.DataSource = Const.preferences.ExcludedEmails;
                }
            }
            catch
            {
            }
        }

        private void dataGridExcludedEmails_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Validate data
            int ind = e.RowIndex;
            if (dataGridExcludedEmails.Columns[e.ColumnIndex].Name == "emailAddressDataGridViewTextBoxColumn")
            {
                foreach (DataGridViewRow r in dataGridExcludedEmails.Rows)
                {
                    if ((r.Cells[0].FormattedValue.ToString() == e.FormattedValue.ToString()) && (ind != r.Index))
                    {
                        dataGridExcludedEmails.Rows[e.RowIndex].ErrorText = "Emails should be different";
                        // This holds focus in the cell. The error text clears once the value is
                        // unique.
                        e.Cancel = true;
                        return;
                    }
                }
                dataGridExcludedEmails.Rows[e.RowIndex].ErrorText = "";
            }
        }
    }
}
