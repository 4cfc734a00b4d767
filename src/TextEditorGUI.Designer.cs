namespace SurveyDrivers_ArcGIS
{
    partial class TextEditorGUI
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdSearchReplace = new System.Windows.Forms.Button();
            this.cmdSaveEdits = new System.Windows.Forms.Button();
            this.cmdStopEditing = new System.Windows.Forms.Button();
            this.cmdStartEditing = new System.Windows.Forms.Button();
            this.rtbContents = new System.Windows.Forms.RichTextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslLineNumber = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblFileName = new System.Windows.Forms.Label();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdSearchReplace
            // 
            this.cmdSearchReplace.Location = new System.Drawing.Point(246, 22);
            this.cmdSearchReplace.Name = "cmdSearchReplace";
            this.cmdSearchReplace.Size = new System.Drawing.Size(160, 23);
            this.cmdSearchReplace.TabIndex = 3;
            this.cmdSearchReplace.Text = "Search/Replace (Ctrl-H)";
            this.cmdSearchReplace.UseVisualStyleBackColor = true;
            this.cmdSearchReplace.Click += new System.EventHandler(this.cmdSearchReplace_Click);
            // 
            // cmdSaveEdits
            // 
            this.cmdSaveEdits.Enabled = false;
            this.cmdSaveEdits.Location = new System.Drawing.Point(165, 22);
            this.cmdSaveEdits.Name = "cmdSaveEdits";
            this.cmdSaveEdits.Size = new System.Drawing.Size(75, 23);
            this.cmdSaveEdits.TabIndex = 2;
            this.cmdSaveEdits.Text = "Save Edits";
            this.cmdSaveEdits.UseVisualStyleBackColor = true;
            this.cmdSaveEdits.Click += new System.EventHandler(this.cmdSaveEdits_Click);
            // 
            // cmdStopEditing
            // 
            this.cmdStopEditing.Enabled = false;
            this.cmdStopEditing.Location = new System.Drawing.Point(84, 22);
            this.cmdStopEditing.Name = "cmdStopEditing";
            this.cmdStopEditing.Size = new System.Drawing.Size(75, 23);
            this.cmdStopEditing.TabIndex = 1;
            this.cmdStopEditing.Text = "Stop Editing";
            this.cmdStopEditing.UseVisualStyleBackColor = true;
            this.cmdStopEditing.Click += new System.EventHandler(this.cmdStopEditing_Click);
            // 
            // cmdStartEditing
            // 
            this.cmdStartEditing.Location = new System.Drawing.Point(3, 22);
            this.cmdStartEditing.Name = "cmdStartEditing";
            this.cmdStartEditing.Size = new System.Drawing.Size(75, 23);
            this.cmdStartEditing.TabIndex = 0;
            this.cmdStartEditing.Text = "Start Editing";
            this.cmdStartEditing.UseVisualStyleBackColor = true;
            this.cmdStartEditing.Click += new System.EventHandler(this.cmdStartEditing_Click);
            // 
            // rtbContents
            // 
            this.rtbContents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbContents.BackColor = System.Drawing.Color.White;
            this.rtbContents.HideSelection = false;
            this.rtbContents.Location = new System.Drawing.Point(3, 51);
            this.rtbContents.Name = "rtbContents";
            this.rtbContents.ReadOnly = true;
            this.rtbContents.Size = new System.Drawing.Size(403, 204);
            this.rtbContents.TabIndex = 4;
            this.rtbContents.Text = "";
            this.rtbContents.SelectionChanged += new System.EventHandler(this.rtbContents_SelectionChanged);
            this.rtbContents.KeyDown += new System.Windows.Forms.KeyEventHandler(this.rtbContents_KeyDown);
            this.rtbContents.MouseEnter += new System.EventHandler(this.rtbContents_MouseEnter);
            this.rtbContents.MouseLeave += new System.EventHandler(this.rtbContents_MouseLeave);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslLineNumber});
            this.statusStrip1.Location = new System.Drawing.Point(0, 258);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(409, 22);
            this.statusStrip1.TabIndex = 5;
            // 
            // tsslLineNumber
            // 
            this.tsslLineNumber.Name = "tsslLineNumber";
            this.tsslLineNumber.Size = new System.Drawing.Size(69, 17);
            this.tsslLineNumber.Text = "Line number:";
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFileName.Location = new System.Drawing.Point(3, 3);
            this.lblFileName.Margin = new System.Windows.Forms.Padding(3);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(92, 13);
            this.lblFileName.TabIndex = 6;
            this.lblFileName.Text = "(no file loaded)";
            // 
            // TextEditorGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.cmdSearchReplace);
            this.Controls.Add(this.cmdSaveEdits);
            this.Controls.Add(this.cmdStopEditing);
            this.Controls.Add(this.cmdStartEditing);
            this.Controls.Add(this.rtbContents);
            this.DoubleBuffered = true;
            this.Name = "TextEditorGUI";
            this.Size = new System.Drawing.Size(409, 280);
            this.MouseEnter += new System.EventHandler(this.TextEditorGUI_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.TextEditorGUI_MouseLeave);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public System.Windows.Forms.RichTextBox rtbContents;
        public System.Windows.Forms.Button cmdSearchReplace;
        public System.Windows.Forms.Button cmdSaveEdits;
        public System.Windows.Forms.Button cmdStopEditing;
        public System.Windows.Forms.Button cmdStartEditing;
        private System.Windows.Forms.StatusStrip statusStrip1;
        public System.Windows.Forms.ToolStripStatusLabel tsslLineNumber;
        public System.Windows.Forms.Label lblFileName;
    }
}
