namespace MessageLock.Forms.PreferencesTabs
{
    partial class tabExcludedExtensions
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
            this.dataGridViewExcludedExtensions = new System.Windows.Forms.DataGridView();
            this.fileExtensionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.descriptionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.excludedFileExtensionsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.dsExcludedFileExtensions = new dsExcludedFileExtensions();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewExcludedExtensions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.excludedFileExtensionsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsExcludedFileExtensions)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewExcludedExtensions
            // 
            this.dataGridViewExcludedExtensions.AutoGenerateColumns = false;
            this.dataGridViewExcludedExtensions.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewExcludedExtensions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewExcludedExtensions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.fileExtensionDataGridViewTextBoxColumn,
            this.descriptionDataGridViewTextBoxColumn});
            this.dataGridViewExcludedExtensions.DataSource = this.excludedFileExtensionsBindingSource;
            this.dataGridViewExcludedExtensions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewExcludedExtensions.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewExcludedExtensions.Name = "dataGridViewExcludedExtensions";
            this.dataGridViewExcludedExtensions.RowHeadersWidth = 20;
            this.dataGridViewExcludedExtensions.Size = new System.Drawing.Size(406, 154);
            this.dataGridViewExcludedExtensions.TabIndex = 0;
            this.dataGridViewExcludedExtensions.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewExcludedExtensions_CellValidating);
            // 
            // fileExtensionDataGridViewTextBoxColumn
            // 
            this.fileExtensionDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.fileExtensionDataGridViewTextBoxColumn.DataPropertyName = "FileExtension";
            this.fileExtensionDataGridViewTextBoxColumn.FillWeight = 80F;
            this.fileExtensionDataGridViewTextBoxColumn.HeaderText = "FileExtension";
            this.fileExtensionDataGridViewTextBoxColumn.MaxInputLength = 256;
            this.fileExtensionDataGridViewTextBoxColumn.MinimumWidth = 80;
            this.fileExtensionDataGridViewTextBoxColumn.Name = "fileExtensionDataGridViewTextBoxColumn";
            this.fileExtensionDataGridViewTextBoxColumn.Width = 94;
            // 
            // descriptionDataGridViewTextBoxColumn
            // 
            this.descriptionDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn.FillWeight = 280F;
            this.descriptionDataGridViewTextBoxColumn.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn.MinimumWidth = 100;
            this.descriptionDataGridViewTextBoxColumn.Name = "descriptionDataGridViewTextBoxColumn";
            // 
            // excludedFileExtensionsBindingSource
            // 
            this.excludedFileExtensionsBindingSource.DataMember = "ExcludedFileExtensions";
            this.excludedFileExtensionsBindingSource.DataSource = this.dsExcludedFileExtensions;
            // 
            // dsExcludedFileExtensions
            // 
            this.dsExcludedFileExtensions.DataSetName = "dsExcludedFileExtensions";
            this.dsExcludedFileExtensions.Locale = new System.Globalization.CultureInfo("en-US");
            // 
            // tabExcludedExtensions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridViewExcludedExtensions);
            this.Name = "tabExcludedExtensions";
            this.Size = new System.Drawing.Size(406, 154);
            this.Load += new System.EventHandler(this.tabExcludedExtensions_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewExcludedExtensions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.excludedFileExtensionsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsExcludedFileExtensions)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridViewExcludedExtensions;
        private System.Windows.Forms.BindingSource excludedFileExtensionsBindingSource;
        private dsExcludedFileExtensions dsExcludedFileExtensions;
        private System.Windows.Forms.DataGridViewTextBoxColumn fileExtensionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn;
    }
}
