namespace MidiControl
{
    partial class FormExpansionSlots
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.labelSlotA = new System.Windows.Forms.Label();
            this.labelSlotB = new System.Windows.Forms.Label();
            this.labelSlotC = new System.Windows.Forms.Label();
            this.labelSlotD = new System.Windows.Forms.Label();
            this.comboSlotA = new System.Windows.Forms.ComboBox();
            this.comboSlotB = new System.Windows.Forms.ComboBox();
            this.comboSlotC = new System.Windows.Forms.ComboBox();
            this.comboSlotD = new System.Windows.Forms.ComboBox();
            this.dgvExpansions = new System.Windows.Forms.DataGridView();
            this.colExpId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colExpName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colExpRows = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colExpSlot = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.buttonClearAll = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvExpansions)).BeginInit();
            this.SuspendLayout();
            //
            // labelTitle
            //
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelTitle.Location = new System.Drawing.Point(10, 12);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(325, 16);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "Integra-7 Expansion Sound Banks (Slots A-D)";
            //
            // labelInfo
            //
            this.labelInfo.Location = new System.Drawing.Point(10, 36);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(612, 48);
            this.labelInfo.TabIndex = 1;
            this.labelInfo.Text = "Choose the expansion in each of the Integra-7's four virtual slots.  OK only records what is already loaded in your Integra-7.  \"Load into Integra-7\" also sends the selection to the Integra-7, which then loads those expansions (this takes a while).";
            //
            // labelSlotA
            //
            this.labelSlotA.Location = new System.Drawing.Point(10, 92);
            this.labelSlotA.Name = "labelSlotA";
            this.labelSlotA.Size = new System.Drawing.Size(50, 21);
            this.labelSlotA.TabIndex = 2;
            this.labelSlotA.Text = "Slot A:";
            this.labelSlotA.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // comboSlotA
            //
            this.comboSlotA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSlotA.FormattingEnabled = true;
            this.comboSlotA.Location = new System.Drawing.Point(62, 92);
            this.comboSlotA.Name = "comboSlotA";
            this.comboSlotA.Size = new System.Drawing.Size(240, 21);
            this.comboSlotA.TabIndex = 3;
            //
            // labelSlotB
            //
            this.labelSlotB.Location = new System.Drawing.Point(326, 92);
            this.labelSlotB.Name = "labelSlotB";
            this.labelSlotB.Size = new System.Drawing.Size(50, 21);
            this.labelSlotB.TabIndex = 4;
            this.labelSlotB.Text = "Slot B:";
            this.labelSlotB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // comboSlotB
            //
            this.comboSlotB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSlotB.FormattingEnabled = true;
            this.comboSlotB.Location = new System.Drawing.Point(378, 92);
            this.comboSlotB.Name = "comboSlotB";
            this.comboSlotB.Size = new System.Drawing.Size(240, 21);
            this.comboSlotB.TabIndex = 5;
            //
            // labelSlotC
            //
            this.labelSlotC.Location = new System.Drawing.Point(10, 122);
            this.labelSlotC.Name = "labelSlotC";
            this.labelSlotC.Size = new System.Drawing.Size(50, 21);
            this.labelSlotC.TabIndex = 6;
            this.labelSlotC.Text = "Slot C:";
            this.labelSlotC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // comboSlotC
            //
            this.comboSlotC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSlotC.FormattingEnabled = true;
            this.comboSlotC.Location = new System.Drawing.Point(62, 122);
            this.comboSlotC.Name = "comboSlotC";
            this.comboSlotC.Size = new System.Drawing.Size(240, 21);
            this.comboSlotC.TabIndex = 7;
            //
            // labelSlotD
            //
            this.labelSlotD.Location = new System.Drawing.Point(326, 122);
            this.labelSlotD.Name = "labelSlotD";
            this.labelSlotD.Size = new System.Drawing.Size(50, 21);
            this.labelSlotD.TabIndex = 8;
            this.labelSlotD.Text = "Slot D:";
            this.labelSlotD.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // comboSlotD
            //
            this.comboSlotD.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSlotD.FormattingEnabled = true;
            this.comboSlotD.Location = new System.Drawing.Point(378, 122);
            this.comboSlotD.Name = "comboSlotD";
            this.comboSlotD.Size = new System.Drawing.Size(240, 21);
            this.comboSlotD.TabIndex = 9;
            //
            // dgvExpansions
            //
            this.dgvExpansions.AllowUserToAddRows = false;
            this.dgvExpansions.AllowUserToDeleteRows = false;
            this.dgvExpansions.AllowUserToResizeRows = false;
            this.dgvExpansions.BackgroundColor = System.Drawing.Color.White;
            this.dgvExpansions.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvExpansions.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colExpId,
            this.colExpName,
            this.colExpRows,
            this.colExpSlot});
            this.dgvExpansions.Location = new System.Drawing.Point(10, 156);
            this.dgvExpansions.MultiSelect = false;
            this.dgvExpansions.Name = "dgvExpansions";
            this.dgvExpansions.ReadOnly = true;
            this.dgvExpansions.RowHeadersVisible = false;
            this.dgvExpansions.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvExpansions.Size = new System.Drawing.Size(612, 452);
            this.dgvExpansions.TabIndex = 10;
            this.toolTip1.SetToolTip(this.dgvExpansions, "All Integra-7 expansions.  Double-click a row to put it in the first empty slot.");
            //
            // colExpId
            //
            this.colExpId.HeaderText = "Expansion";
            this.colExpId.Name = "colExpId";
            this.colExpId.ReadOnly = true;
            this.colExpId.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colExpId.Width = 90;
            //
            // colExpName
            //
            this.colExpName.HeaderText = "Name";
            this.colExpName.Name = "colExpName";
            this.colExpName.ReadOnly = true;
            this.colExpName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colExpName.Width = 250;
            //
            // colExpRows
            //
            this.colExpRows.HeaderText = "Sound Bank Rows";
            this.colExpRows.Name = "colExpRows";
            this.colExpRows.ReadOnly = true;
            this.colExpRows.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colExpRows.Width = 130;
            //
            // colExpSlot
            //
            this.colExpSlot.HeaderText = "Slot";
            this.colExpSlot.Name = "colExpSlot";
            this.colExpSlot.ReadOnly = true;
            this.colExpSlot.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colExpSlot.Width = 120;
            //
            // labelStatus
            //
            this.labelStatus.ForeColor = System.Drawing.Color.Maroon;
            this.labelStatus.Location = new System.Drawing.Point(10, 614);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(612, 18);
            this.labelStatus.TabIndex = 11;
            this.labelStatus.Text = "";
            //
            // buttonLoad
            //
            this.buttonLoad.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonLoad.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonLoad.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonLoad.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonLoad.ForeColor = System.Drawing.Color.Black;
            this.buttonLoad.Location = new System.Drawing.Point(10, 640);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(150, 22);
            this.buttonLoad.TabIndex = 12;
            this.buttonLoad.Text = "Load into Integra-7";
            this.toolTip1.SetToolTip(this.buttonLoad, "Send these slot assignments to the Integra-7 so it loads the expansions.");
            this.buttonLoad.UseVisualStyleBackColor = false;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            //
            // buttonClearAll
            //
            this.buttonClearAll.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonClearAll.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonClearAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonClearAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonClearAll.ForeColor = System.Drawing.Color.Black;
            this.buttonClearAll.Location = new System.Drawing.Point(168, 640);
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.Size = new System.Drawing.Size(120, 22);
            this.buttonClearAll.TabIndex = 13;
            this.buttonClearAll.Text = "Clear All Slots";
            this.toolTip1.SetToolTip(this.buttonClearAll, "Set all four slots to empty (not sent until you press OK or Load into Integra-7).");
            this.buttonClearAll.UseVisualStyleBackColor = false;
            this.buttonClearAll.Click += new System.EventHandler(this.buttonClearAll_Click);
            //
            // buttonOK
            //
            this.buttonOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonOK.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonOK.ForeColor = System.Drawing.Color.Black;
            this.buttonOK.Location = new System.Drawing.Point(394, 640);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(110, 22);
            this.buttonOK.TabIndex = 14;
            this.buttonOK.Text = "OK";
            this.toolTip1.SetToolTip(this.buttonOK, "Save these slot assignments in Integra7Control (nothing is sent to the Integra-7)." +
                    "");
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            //
            // buttonCancel
            //
            this.buttonCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.buttonCancel.ForeColor = System.Drawing.Color.Black;
            this.buttonCancel.Location = new System.Drawing.Point(512, 640);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(110, 22);
            this.buttonCancel.TabIndex = 15;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            //
            // FormExpansionSlots
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(634, 676);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.labelSlotA);
            this.Controls.Add(this.comboSlotA);
            this.Controls.Add(this.labelSlotB);
            this.Controls.Add(this.comboSlotB);
            this.Controls.Add(this.labelSlotC);
            this.Controls.Add(this.comboSlotC);
            this.Controls.Add(this.labelSlotD);
            this.Controls.Add(this.comboSlotD);
            this.Controls.Add(this.dgvExpansions);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.buttonClearAll);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormExpansionSlots";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Expansion Slots";
            ((System.ComponentModel.ISupportInitialize)(this.dgvExpansions)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Label labelSlotA;
        private System.Windows.Forms.Label labelSlotB;
        private System.Windows.Forms.Label labelSlotC;
        private System.Windows.Forms.Label labelSlotD;
        private System.Windows.Forms.ComboBox comboSlotA;
        private System.Windows.Forms.ComboBox comboSlotB;
        private System.Windows.Forms.ComboBox comboSlotC;
        private System.Windows.Forms.ComboBox comboSlotD;
        private System.Windows.Forms.DataGridView dgvExpansions;
        private System.Windows.Forms.DataGridViewTextBoxColumn colExpId;
        private System.Windows.Forms.DataGridViewTextBoxColumn colExpName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colExpRows;
        private System.Windows.Forms.DataGridViewTextBoxColumn colExpSlot;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.Button buttonClearAll;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
