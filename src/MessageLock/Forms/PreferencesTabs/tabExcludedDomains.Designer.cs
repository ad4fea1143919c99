namespace MessageLock.Forms.PreferencesTabs
{
    partial class tabExcludedDomains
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
            this.dataGridViewExcludedDomains = new System.Windows.Forms.DataGridView();
            this.domainNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.descriptionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.excludedDomainsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.dsExcludedDomains = new dsExcludedDomains();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewExcludedDomains)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.excludedDomainsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsExcludedDomains)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewExcludedDomains
            // 
            this.dataGridViewExcludedDomains.AutoGenerateColumns = false;
            this.dataGridViewExcludedDomains.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewExcludedDomains.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewExcludedDomains.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.domainNameDataGridViewTextBoxColumn,
            this.descriptionDataGridViewTextBoxColumn});
            this.dataGridViewExcludedDomains.DataSource = this.excludedDomainsBindingSource;
            this.dataGridViewExcludedDomains.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewExcludedDomains.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewExcludedDomains.Name = "dataGridViewExcludedDomains";
            this.dataGridViewExcludedDomains.RowHeadersWidth = 20;
            this.dataGridViewExcludedDomains.Size = new System.Drawing.Size(509, 273);
            this.dataGridViewExcludedDomains.TabIndex = 0;
            this.dataGridViewExcludedDomains.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridViewExcludedDomains_CellValidating);
            // 
            // domainNameDataGridViewTextBoxColumn
            // 
            this.domainNameDataGridViewTextBoxColumn.DataPropertyName = "DomainName";
            this.domainNameDataGridViewTextBoxColumn.FillWeight = 150F;
            this.domainNameDataGridViewTextBoxColumn.HeaderText = "DomainName";
            this.domainNameDataGridViewTextBoxColumn.MaxInputLength = 256;
            this.domainNameDataGridViewTextBoxColumn.MinimumWidth = 100;
            this.domainNameDataGridViewTextBoxColumn.Name = "domainNameDataGridViewTextBoxColumn";
            this.domainNameDataGridViewTextBoxColumn.Width = 150;
            // 
            // descriptionDataGridViewTextBoxColumn
            // 
            this.descriptionDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn.FillWeight = 316F;
            this.descriptionDataGridViewTextBoxColumn.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn.MaxInputLength = 1024;
            this.descriptionDataGridViewTextBoxColumn.Name = "descriptionDataGridViewTextBoxColumn";
            // 
            // excludedDomainsBindingSource
            // 
            this.excludedDomainsBindingSource.DataMember = "ExcludedDomains";
            this.excludedDomainsBindingSource.DataSource = this.dsExcludedDomains;
            // 
            // dsExcludedDomains
            // 
            this.dsExcludedDomains.DataSetName = "dsExcludedDomains";
            this.dsExcludedDomains.Locale = new System.Globalization.CultureInfo("en-US");
            // 
            // tabExcludedDomains
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridViewExcludedDomains);
            this.Name = "tabExcludedDomains";
            this.Size = new System.Drawing.Size(509, 273);
            this.Load += new System.EventHandler(this.tabExcludedDomains_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewExcludedDomains)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.excludedDomainsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsExcludedDomains)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridViewExcludedDomains;
        private System.Windows.Forms.BindingSource excludedDomainsBindingSource;
        private dsExcludedDomains dsExcludedDomains;
        private System.Windows.Forms.DataGridViewTextBoxColumn domainNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn;
    }
}
