using System.Windows.Forms;

namespace MidiControl
{
    partial class FormSavedPatches
    {
        private System.ComponentModel.IContainer components = null;
        private DataGridView dgvSavedPatches;
        private DataGridViewTextBoxColumn colRow;
        private DataGridViewTextBoxColumn colBank;
        private DataGridViewTextBoxColumn colPatch;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewImageColumn colSelect;
        private DataGridViewImageColumn colDelete;
        private Button buttonClose;
        private Label labelCount;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvSavedPatches = new System.Windows.Forms.DataGridView();
            this.colRow = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBank = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPatch = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSelect = new System.Windows.Forms.DataGridViewImageColumn();
            this.colDelete = new System.Windows.Forms.DataGridViewImageColumn();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelCount = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSavedPatches)).BeginInit();
            this.SuspendLayout();
            //
            // dgvSavedPatches
            //
            this.dgvSavedPatches.AllowUserToAddRows = false;
            this.dgvSavedPatches.AllowUserToDeleteRows = false;
            this.dgvSavedPatches.AllowUserToResizeRows = false;
            this.dgvSavedPatches.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                                                                | System.Windows.Forms.AnchorStyles.Left)
                                                                                | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvSavedPatches.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvSavedPatches.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colRow,
            this.colBank,
            this.colPatch,
            this.colName,
            this.colSelect,
            this.colDelete});
            this.dgvSavedPatches.Location = new System.Drawing.Point(12, 12);
            this.dgvSavedPatches.MultiSelect = false;
            this.dgvSavedPatches.Name = "dgvSavedPatches";
            this.dgvSavedPatches.ReadOnly = true;
            this.dgvSavedPatches.RowHeadersVisible = false;
            this.dgvSavedPatches.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvSavedPatches.Size = new System.Drawing.Size(576, 358);
            this.dgvSavedPatches.TabIndex = 0;
            this.dgvSavedPatches.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvSavedPatches_CellClick);
            //
            // colRow
            //
            this.colRow.HeaderText = "Row";
            this.colRow.Name = "colRow";
            this.colRow.ReadOnly = true;
            this.colRow.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colRow.Width = 40;
            this.colRow.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // colBank
            //
            this.colBank.HeaderText = "Bank (MSB:LSB)";
            this.colBank.Name = "colBank";
            this.colBank.ReadOnly = true;
            this.colBank.Width = 120;
            //
            // colPatch
            //
            this.colPatch.HeaderText = "Patch#";
            this.colPatch.Name = "colPatch";
            this.colPatch.ReadOnly = true;
            this.colPatch.Width = 70;
            //
            // colName
            //
            this.colName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colName.HeaderText = "Name";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            //
            // colSelect
            //
            this.colSelect.HeaderText = "Send";
            this.colSelect.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Normal;
            this.colSelect.Name = "colSelect";
            this.colSelect.ReadOnly = true;
            this.colSelect.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colSelect.Width = 45;
            this.colSelect.ToolTipText = "Send Patch: select this patch on the Integra-7 (on the Midi Part) without playing it.";
            //
            // colDelete
            //
            this.colDelete.HeaderText = "Delete";
            this.colDelete.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Normal;
            this.colDelete.Name = "colDelete";
            this.colDelete.ReadOnly = true;
            this.colDelete.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colDelete.Width = 50;
            this.colDelete.ToolTipText = "Delete this patch from Saved Patches.";
            //
            // buttonClose
            //
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(488, 382);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(100, 22);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            //
            // labelCount
            //
            this.labelCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelCount.AutoSize = true;
            this.labelCount.Location = new System.Drawing.Point(12, 388);
            this.labelCount.Name = "labelCount";
            this.labelCount.Size = new System.Drawing.Size(71, 13);
            this.labelCount.TabIndex = 2;
            this.labelCount.Text = "0 / 0 patches";
            //
            // FormSavedPatches
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 422);
            this.Controls.Add(this.labelCount);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.dgvSavedPatches);
            this.Name = "FormSavedPatches";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Saved Patches";
            this.MinimumSize = new System.Drawing.Size(420, 300);
            this.Load += new System.EventHandler(this.FormSavedPatches_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvSavedPatches)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
