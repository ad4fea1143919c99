/*
 * Grid column for passwords: its cells paint one '*' per character of the value, and the edit box
 * masks what is typed. The formatted value stays the real text, so the grid's length checks see
 * the true length of cells that were not edited.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MessageLock.Forms.PreferencesTabs
{
    public class PasswordColumn : DataGridViewTextBoxColumn
    {
        public PasswordColumn()
        {
            CellTemplate = new PasswordCell();
        }
    }

    public class PasswordCell : DataGridViewTextBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            string masked = new string('*', (formattedValue as string ?? string.Empty).Length);
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, masked, errorText, cellStyle, advancedBorderStyle, paintParts);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            ((TextBox)DataGridView.EditingControl).UseSystemPasswordChar = true;
        }

        /// <summary>
        /// The grid shares one edit box among all its text columns, so the mask is taken off again.
        /// </summary>
        public override void DetachEditingControl()
        {
            TextBox box = DataGridView.EditingControl as TextBox;
            if (box != null)
                box.UseSystemPasswordChar = false;
            base.DetachEditingControl();
        }
    }
}
