/*
 * Binds the grid to the excluded file-extension list from the shared preferences and rejects an
 * extension already typed in another row. Load replaces the designer's dataset source with the
 * preferences list. Each committed extension cell is then checked against column 0 of every other
 * row.
 */
using System;
using System.Windows.Forms;

namespace MessageLock.Forms.PreferencesTabs
{
    public partial class tabExcludedExtensions : UserControl
    {
        public tabExcludedExtensions()
        {
            InitializeComponent();
        }

        private void tabExcludedExtensions_Load(object sender, EventArgs e)
        {
            try
            {
                // A null list or a thrown exception leaves the designer's dataset as the source.
                if (Const.preferences.ExcludedFileExtensions != null)
                {
                    excludedFileExtensionsBindingSource.DataSource = Const.preferences.ExcludedFileExtensions;
                }
            }
            catch
            {
            }
        }

        private void dataGridViewExcludedExtensions_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Validate data
            int ind = e.RowIndex;
            if (dataGridViewExcludedExtensions.Columns[e.ColumnIndex].Name == "fileExtensionDataGridViewTextBoxColumn")
            {
                foreach (DataGridViewRow r in dataGridViewExcludedExtensions.Rows)
                {
                    // The match is an ordinal string comparison, so ".PDF" and ".pdf" count as
                    // different. The edited row is skipped by its index.
                    if ((r.Cells[0].FormattedValue.ToString() == e.FormattedValue.ToString()) && (ind != r.Index))
                    {
                        dataGridViewExcludedExtensions.Rows[e.RowIndex].ErrorText = "Extensions should be different";
                        // This blocks leaving the cell, so a duplicate can never be committed to
                        // the bound list.
                        e.Cancel = true;
                        return;
                    }
                }
                dataGridViewExcludedExtensions.Rows[e.RowIndex].ErrorText = "";
            }

        }
    }
}
