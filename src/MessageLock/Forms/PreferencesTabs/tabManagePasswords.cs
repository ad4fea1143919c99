/*
 * Preference tab that edits the per-address password list in a grid, one row per address with
 * inbound and outbound passwords, an algorithm, the .zip-to-.piz switch and a message format. Load
 * points the binding source at Const.preferences.EmailPasswords and fills the two combo columns
 * from enums, and new rows get defaults. Cell validation rejects a repeated address and passwords
 * of one to five characters. Rows whose algorithm is Solterex get their inbound password, switch
 * and format cleared and locked, both after an algorithm edit and after every binding pass.
 */
using System.Data;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;

using MessageLock.Utils;
using MessageLock.DataSets;

namespace MessageLock.Forms.PreferencesTabs
{
    /// <summary>
    /// Manage Passwords Tab user control
    /// </summary>
    public class tabManagePasswords : UserControl
    {
        #region CONSTS

        /// <summary>
        /// These are grid column indices in the order InitializeComponent adds the columns: email,
        /// inbound, outbound, algorithm, switch, format. Reordering the AddRange list means
        /// updating them.
        /// </summary>
        private const int EMail = 0;
        private const int InboundPwd = 1;
        private const int OutboundPwd = 2;
        private const int Algorithm = 3;

        private const int EmailType = 5;

        #endregion CONSTS

        #region EVENTS

        #region OnLoad

        private void tabManagePasswords_Load(object sender, EventArgs e)
        {
            // If anything here throws, including when Const.preferences is null, the grid keeps
            // the designer's empty set, and the combo columns get no items because their setup
            // comes later.
            try
            {
                if (Const.preferences.EmailPasswords != null)
                    this.emailPasswordsBindingSource.DataSource = Const.preferences.EmailPasswords;

                // The combo stores each item's Key in EncryptionAlgorithm and shows its Value. A
                // stored value with no matching Key raises DataError, which the empty handler
                // below absorbs.
                dataGridViewTextBoxColumn2.DataSource = EnumHelper.ToList(typeof(EncryptionMethods));                
                dataGridViewTextBoxColumn2.ValueMember = "Key";
                dataGridViewTextBoxColumn2.DisplayMember = "Value";

                dgwManagePasswords.DefaultValuesNeeded += dgwManagePasswords_DefaultValuesNeeded;

                MessageFormat.DataSource = EnumHelper.ToList(typeof(MessageType));
                MessageFormat.ValueMember = "Key";
                MessageFormat.DisplayMember = "Value";
            }
            catch
            {
                // passwords are not shown cause file is corrupted, or, cannot be open for some reason
            }
        }

        #endregion OnLoad

        #region DefValues

        /// <summary>
        /// The address default is not empty, so it takes part in the duplicate check: a second new
        /// row left at someone, while another row still holds someone, fails CheckEmails once its
        /// address cell is validated.
        /// </summary>
        private void dgwManagePasswords_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            e.Row.Cells[Algorithm].Value = (Const.preferences.DefaultEncryptionMethod);
            e.Row.Cells[EmailType].Value = ("MSG");
            e.Row.Cells[EMail].Value = ("someone");
        }

        #endregion DefValues

        #region Validate

        /// <summary>
        /// Checks if email field is different through the grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgwManagePasswords_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only the address column and the two password columns, matched by Name, are checked.
            // Cancel keeps the user in the cell until the value passes.
            int irow = e.RowIndex;
            string error = null; // the error message to display

            if (dgwManagePasswords.Columns[e.ColumnIndex].Name == "dataGridViewTextBoxColumn1")
            {
                error = CheckEmails(e);
            }

            if (dgwManagePasswords.Columns[e.ColumnIndex].Name == "dataGridViewTextBoxColumn4")
            {
                error = CheckInboundPwd(e);
            }

            if (dgwManagePasswords.Columns[e.ColumnIndex].Name == "dataGridViewTextBoxColumn5")
            {
                error = CheckOutboundPwd(e);
            }

            if (!String.IsNullOrEmpty(error))
            {
                // The grid draws a row's ErrorText as an icon in the row header, which is widened
                // here from the designer's 20 pixels to 40.
                dgwManagePasswords.RowHeadersWidth = 40;
                dgwManagePasswords.Rows[irow].ErrorText = error;
                e.Cancel = true;
            }
            else
            {
                // A passing value clears the whole row's error, including one set earlier by
                // another column.
                dgwManagePasswords.Rows[e.RowIndex].ErrorText = "";
            }
        }

        private string CheckOutboundPwd(DataGridViewCellValidatingEventArgs e)
        {
            // Length is measured after Trim, and zero is allowed: an empty or spaces-only value
            // passes, " abc " (length 3) is rejected, and six or more characters pass.
            string Pwd = e.FormattedValue.ToString().Trim();
            int len = Pwd.Length;
            if (len < 6 && len!=0)
            {
                return "Outbound password is too short";
            }
            return null;
        }

        private string CheckInboundPwd(DataGridViewCellValidatingEventArgs e)
        {
            // Same rule as CheckOutboundPwd, with its own message.
            string Pwd = e.FormattedValue.ToString().Trim();
            int len = Pwd.Length;
            if (len < 6 && len != 0)
            {
                return "Inbound password is too short";
            }
            return null;
        }

        /// <summary>
        /// Compares the new text with every row's address, the new row included, skipping the
        /// edited row and empty cells. Equality is exact, so Bob@x and bob@x do not count as
        /// repeats here.
        /// </summary>
        private string CheckEmails(DataGridViewCellValidatingEventArgs e)
        {
            int irow = e.RowIndex;
            string newValue = e.FormattedValue.ToString();
            foreach (DataGridViewRow r in dgwManagePasswords.Rows)
            {
                string cellValue = r.Cells[EMail].FormattedValue.ToString();
                if ((cellValue == newValue) && (irow != r.Index) && !String.IsNullOrEmpty(cellValue))
                {
                    return "Emails should be different";
                }
            }
            return null;
        }

        #endregion Validate

        #region OnEndEdit

        private void dgwManagePasswords_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Runs after an algorithm edit. The cell Value is compared by ToString with the enum
            // name, so the combo's Key must format as that name. A Solterex row has its values
            // cleared as well as locked.
            if (dgwManagePasswords.Columns[e.ColumnIndex].Name == "dataGridViewTextBoxColumn2")
            {
                if (dgwManagePasswords.Rows[e.RowIndex].Cells["dataGridViewTextBoxColumn2"].Value.ToString() == EncryptionMethods.Solterex.ToString())
                {
                    dgwManagePasswords.Rows[e.RowIndex].Cells["dataGridViewTextBoxColumn4"].Value = string.Empty;
                    dgwManagePasswords.Rows[e.RowIndex].Cells["dataGridViewTextBoxColumn4"].ReadOnly = true;
                    dgwManagePasswords.Rows[e.RowIndex].Cells["InvertExtension"].Value = false;
                    dgwManagePasswords.Rows[e.RowIndex].Cells["InvertExtension"].ReadOnly = true;
                    dgwManagePasswords.Rows[e.RowIndex].Cells["MessageFormat"].Value = null;
                    dgwManagePasswords.Rows[e.RowIndex].Cells["MessageFormat"].ReadOnly = true;
                }
                else
                {
                    // This branch also unlocks the address cell, which the Solterex branch does
                    // not lock.
                    dgwManagePasswords.Rows[e.RowIndex].Cells["dataGridViewTextBoxColumn1"].ReadOnly = false;
                    dgwManagePasswords.Rows[e.RowIndex].Cells["dataGridViewTextBoxColumn4"].ReadOnly = false;
                    dgwManagePasswords.Rows[e.RowIndex].Cells["InvertExtension"].ReadOnly = false;
                    dgwManagePasswords.Rows[e.RowIndex].Cells["MessageFormat"].ReadOnly = false;
                }
            }
        }

        #endregion OnEndEdit

        #region DataError
       
        /// <summary>
        /// Handling this event at all stops the grid from showing its default error dialog, and
        /// with ThrowException left false nothing is thrown either.
        /// </summary>
        private void dgwManagePasswords_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            //do nothing
        }

        #endregion DataError

        #region FORMATTING

        private void dgwManagePasswords_CellFormatting(object sender, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value == null) { return; }

            try
            {
                // Only the algorithm column is rewritten: a stored name, or a numeric string,
                // which Enum.Parse also accepts, is shown as the enum's description. A value that
                // does not parse falls into the catch and keeps its text.
                if (e.ColumnIndex == Algorithm)
                {
                    if (!e.Value.Equals(System.DBNull.Value))
                    {
                        EncryptionMethods algorithm = (EncryptionMethods)(Enum.Parse(typeof(EncryptionMethods), e.Value.ToString()));
                        e.Value = EnumHelper.GetDescription(algorithm);
                    }
                }
            }
            catch (Exception Ex)
            {
                //empty cells may raise exception, but it is okay, handling..
            }
        }

        #endregion

        /// <summary>
        /// Cell ReadOnly is not stored in the table, so after each binding pass every row is locked
        /// again by the same rule as CellEndEdit. Rows with a null algorithm are skipped, and a
        /// DBNull value is unequal to Solterex, so that row is unlocked.
        /// </summary>
        private void dgwManagePasswords_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            //all control visible in original mode, plain password-protection
            foreach (DataGridViewRow row in dgwManagePasswords.Rows)
            {
                if (row.Cells["dataGridViewTextBoxColumn2"].Value == null) { continue; }

                if (row.Cells["dataGridViewTextBoxColumn2"].Value.ToString() == EncryptionMethods.Solterex.ToString())
                {
                    row.Cells["dataGridViewTextBoxColumn4"].Value = string.Empty;
                    row.Cells["dataGridViewTextBoxColumn4"].ReadOnly = true;
                    row.Cells["InvertExtension"].Value = false;
                    row.Cells["InvertExtension"].ReadOnly = true;
                    row.Cells["MessageFormat"].Value = null;
                    row.Cells["MessageFormat"].ReadOnly = true;                    
                }
                else
                {
                    row.Cells["dataGridViewTextBoxColumn1"].ReadOnly = false;
                    row.Cells["dataGridViewTextBoxColumn4"].ReadOnly = false;
                    row.Cells["InvertExtension"].ReadOnly = false;
                    row.Cells["MessageFormat"].ReadOnly = false;
                }
            }
        }

        #endregion EVENTS

        #region AUTO GENERATED

        private DataGridView dgwManagePasswords;
        private BindingSource emailPasswordsBindingSource;
        private DataGridViewTextBoxColumn emailAddressDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn encryptionAlgorithmDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn iDDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn inboundPasswordDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn outboundPasswordDataGridViewTextBoxColumn;
        private dsEmailPasswords dsEmailPasswords1;
        private BindingSource dsEmailPasswordsBindingSource;
        private dsEmailPasswords dsEmailPasswords;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private PasswordColumn passwordColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        /// <summary>
        /// Despite their names, dataGridViewTextBoxColumn5 is a PasswordColumn and
        /// dataGridViewTextBoxColumn2 is a combo column.
        /// </summary>
        private PasswordColumn dataGridViewTextBoxColumn5;
        private DataGridViewComboBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewCheckBoxColumn InvertExtension;
        private DataGridViewComboBoxColumn MessageFormat;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public tabManagePasswords()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The handlers look cells up by these Name strings, so renaming a column here means
        /// updating them. Until Load rebinds it, the binding source shows the EmailPasswords table
        /// of the designer's own empty dsEmailPasswords.
        /// </summary>
        private void InitializeComponent()
        {            
            this.components = new System.ComponentModel.Container();
            this.dgwManagePasswords = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn5 = new MessageLock.Forms.PreferencesTabs.PasswordColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.InvertExtension = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.MessageFormat = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.emailPasswordsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.dsEmailPasswords = new MessageLock.DataSets.dsEmailPasswords();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.passwordColumn1 = new MessageLock.Forms.PreferencesTabs.PasswordColumn();
            this.dsEmailPasswords1 = new MessageLock.DataSets.dsEmailPasswords();
            this.dsEmailPasswordsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgwManagePasswords)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailPasswordsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsEmailPasswords)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsEmailPasswords1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsEmailPasswordsBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // dgwManagePasswords
            // 
            this.dgwManagePasswords.AutoGenerateColumns = false;
            this.dgwManagePasswords.BackgroundColor = System.Drawing.Color.White;
            this.dgwManagePasswords.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgwManagePasswords.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn4,
            this.dataGridViewTextBoxColumn5,
            this.dataGridViewTextBoxColumn2,
            this.InvertExtension,
            this.MessageFormat});
            this.dgwManagePasswords.DataSource = this.emailPasswordsBindingSource;
            this.dgwManagePasswords.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgwManagePasswords.Location = new System.Drawing.Point(0, 0);
            this.dgwManagePasswords.Margin = new System.Windows.Forms.Padding(0);
            this.dgwManagePasswords.Name = "dgwManagePasswords";
            this.dgwManagePasswords.RowHeadersWidth = 20;
            this.dgwManagePasswords.Size = new System.Drawing.Size(620, 169);
            this.dgwManagePasswords.TabIndex = 0;
            this.dgwManagePasswords.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgwManagePasswords_CellFormatting);
            this.dgwManagePasswords.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgwManagePasswords_CellValidating);
            this.dgwManagePasswords.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgwManagePasswords_CellEndEdit);
            this.dgwManagePasswords.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgwManagePasswords_DataError);
            this.dgwManagePasswords.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dgwManagePasswords_DataBindingComplete);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewTextBoxColumn1.DataPropertyName = "EmailAddress";
            this.dataGridViewTextBoxColumn1.HeaderText = "Email Address";
            this.dataGridViewTextBoxColumn1.MaxInputLength = 256;
            this.dataGridViewTextBoxColumn1.MinimumWidth = 90;
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Width = 98;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewTextBoxColumn4.DataPropertyName = "InboundPassword";
            this.dataGridViewTextBoxColumn4.FillWeight = 80F;
            this.dataGridViewTextBoxColumn4.HeaderText = "Inbound Password";
            this.dataGridViewTextBoxColumn4.MaxInputLength = 79;
            this.dataGridViewTextBoxColumn4.MinimumWidth = 50;
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.Width = 110;
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewTextBoxColumn5.DataPropertyName = "OutboundPassword";
            this.dataGridViewTextBoxColumn5.FillWeight = 80F;
            this.dataGridViewTextBoxColumn5.HeaderText = "Outbound Password";
            this.dataGridViewTextBoxColumn5.MinimumWidth = 50;
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            this.dataGridViewTextBoxColumn5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dataGridViewTextBoxColumn5.Width = 110;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.dataGridViewTextBoxColumn2.DataPropertyName = "EncryptionAlgorithm";
            this.dataGridViewTextBoxColumn2.FillWeight = 80F;
            this.dataGridViewTextBoxColumn2.HeaderText = "Encryption Algorithm";
            this.dataGridViewTextBoxColumn2.MinimumWidth = 100;
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // InvertExtension
            // 
            this.InvertExtension.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.InvertExtension.DataPropertyName = "InvertExtension";
            this.InvertExtension.FillWeight = 50F;
            this.InvertExtension.HeaderText = "Change .zip to .piz";
            this.InvertExtension.MinimumWidth = 80;
            this.InvertExtension.Name = "InvertExtension";
            this.InvertExtension.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.InvertExtension.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.InvertExtension.Width = 80;
            // 
            // MessageFormat
            // 
            this.MessageFormat.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.MessageFormat.DataPropertyName = "MessageType";
            this.MessageFormat.FillWeight = 10F;
            this.MessageFormat.HeaderText = "Message Format";
            this.MessageFormat.MinimumWidth = 60;
            this.MessageFormat.Name = "MessageFormat";
            this.MessageFormat.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.MessageFormat.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // emailPasswordsBindingSource
            // 
            this.emailPasswordsBindingSource.DataMember = "EmailPasswords";
            this.emailPasswordsBindingSource.DataSource = this.dsEmailPasswords;
            // 
            // dsEmailPasswords
            // 
            this.dsEmailPasswords.DataSetName = "dsEmailPasswords";
            this.dsEmailPasswords.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "InboundPassword";
            this.dataGridViewTextBoxColumn3.HeaderText = "Inbound Password";
            this.dataGridViewTextBoxColumn3.MaxInputLength = 79;
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // 
            // passwordColumn1
            // 
            this.passwordColumn1.DataPropertyName = "OutboundPassword";
            this.passwordColumn1.HeaderText = "Outbound Password";
            this.passwordColumn1.Name = "passwordColumn1";
            this.passwordColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dsEmailPasswords1
            // 
            this.dsEmailPasswords1.DataSetName = "dsEmailPasswords";
            this.dsEmailPasswords1.Locale = new System.Globalization.CultureInfo("en-US");
            // 
            // dsEmailPasswordsBindingSource
            // 
            this.dsEmailPasswordsBindingSource.DataSource = this.dsEmailPasswords;
            this.dsEmailPasswordsBindingSource.Position = 0;
            // 
            // tabManagePasswords
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgwManagePasswords);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "tabManagePasswords";
            this.Size = new System.Drawing.Size(620, 169);
            this.Load += new System.EventHandler(this.tabManagePasswords_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgwManagePasswords)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emailPasswordsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsEmailPasswords)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsEmailPasswords1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsEmailPasswordsBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion AUTO GENERATED
    }
}
