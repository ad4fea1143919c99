namespace MessageLock.Forms.PreferencesTabs
{
    partial class tabExludedAddresses
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridExcludedEmails = new System.Windows.Forms.DataGridView();
            this.excludedEmailsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.dsExcludedEmails = new dsExcludedEmails();
            this.emailAddressDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.descriptionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridExcludedEmails)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.excludedEmailsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsExcludedEmails)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(410, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Never compress when sending to these email addresses:";
            // 
            // dataGridExcludedEmails
            // 
            this.dataGridExcludedEmails.AutoGenerateColumns = false;
            this.dataGridExcludedEmails.BackgroundColor = System.Drawing.Color.White;
            this.dataGridExcludedEmails.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridExcludedEmails.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.emailAddressDataGridViewTextBoxColumn,
            this.descriptionDataGridViewTextBoxColumn});
            this.dataGridExcludedEmails.DataSource = this.excludedEmailsBindingSource;
            this.dataGridExcludedEmails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridExcludedEmails.Location = new System.Drawing.Point(0, 0);
            this.dataGridExcludedEmails.Name = "dataGridExcludedEmails";
            this.dataGridExcludedEmails.Size = new System.Drawing.Size(417, 179);
            this.dataGridExcludedEmails.TabIndex = 1;
            this.dataGridExcludedEmails.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridExcludedEmails_CellValidating);
            // 
            // excludedEmailsBindingSource
            // 
            this.excludedEmailsBindingSource.DataMember = "ExcludedEmails";
            this.excludedEmailsBindingSource.DataSource = this.dsExcludedEmails;
            // 
            // dsExcludedEmails
            // 
            this.dsExcludedEmails.DataSetName = "dsExcludedEmails";
            this.dsExcludedEmails.Locale = new System.Globalization.CultureInfo("en-US");
            // 
            // emailAddressDataGridViewTextBoxColumn
            // 
            this.emailAddressDataGridViewTextBoxColumn.DataPropertyName = "EmailAddress";
            this.emailAddressDataGridViewTextBoxColumn.HeaderText = "EmailAddress";
            this.emailAddressDataGridViewTextBoxColumn.MaxInputLength = 255;
            this.emailAddressDataGridViewTextBoxColumn.Name = "emailAddressDataGridViewTextBoxColumn";
            // 
            // descriptionDataGridViewTextBoxColumn
            // 
            this.descriptionDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn.MaxInputLength = 1024;
            this.descriptionDataGridViewTextBoxColumn.MinimumWidth = 50;
            this.descriptionDataGridViewTextBoxColumn.Name = "descriptionDataGridViewTextBoxColumn";
            // 
            // tabExludedAddresses
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridExcludedEmails);
            this.Controls.Add(this.label1);
            this.Name = "tabExludedAddresses";
            this.Size = new System.Drawing.Size(417, 179);
            this.Load += new System.EventHandler(this.tabExludedAddresses_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridExcludedEmails)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.excludedEmailsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsExcludedEmails)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView dataGridExcludedEmails;
        private System.Windows.Forms.BindingSource excludedEmailsBindingSource;
        private dsExcludedEmails dsExcludedEmails;
        private System.Windows.Forms.DataGridViewTextBoxColumn emailAddressDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn;
    }
}
