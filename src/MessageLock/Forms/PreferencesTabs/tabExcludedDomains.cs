/*
 * Shows the shared preferences' excluded-domain list in an editable grid and refuses a domain that
 * matches another row. The Load handler points the grid's binding source at that list, so edits go
 * to the preferences. CellValidating then checks each domain cell as it is committed.
 */
using System;
using System.Windows.Forms;

namespace MessageLock.Forms.PreferencesTabs
{
    public partial class tabExcludedDomains : UserControl
    {
        bool loaded = false;

        public tabExcludedDomains()
        {
            InitializeComponent();
        }

        private void tabExcludedDomains_Load(object sender, EventArgs e)
        {
            loaded = true;
            try
            {
                // If the list is null, or reading it throws, the grid stays bound to the
                // designer's dataset.
                if (Const.preferences.ExcludedDomains != null)
                {
                    excludedDomainsBindingSource.DataSource = Const.preferences.ExcludedDomains;
                }
            }
            catch
            {
            }
        }

        private void dataGridViewExcludedDomains_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Validate data
            int ind = e.RowIndex;
            if (dataGridViewExcludedDomains.Columns[e.ColumnIndex].Name == "domainNameDataGridViewTextBoxColumn")
            {
                foreach (DataGridViewRow r in dataGridViewExcludedDomains.Rows)
                {
                    // Cells[0] is the domain column. The match is exact and case-sensitive, so
                    // "A.com" and "a.com" both pass.
                    if ((r.Cells[0].FormattedValue.ToString() == e.FormattedValue.ToString()) && (ind != r.Index))
                    {
                        dataGridViewExcludedDomains.Rows[e.RowIndex].ErrorText = "Domains should be different";
                        // Cancelling keeps the user in the cell until the duplicate is changed,
                        // and the row shows the error text.
                        e.Cancel = true;
                        return;
                    }
                }
                dataGridViewExcludedDomains.Rows[e.RowIndex].ErrorText = "";
            }
        }
    }
}
