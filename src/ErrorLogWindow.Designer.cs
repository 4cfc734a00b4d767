namespace SurveyDrivers_ArcGIS
{
    partial class ErrorLogWindow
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tvErrors = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // tvErrors
            // 
            this.tvErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvErrors.Location = new System.Drawing.Point(0, 0);
            this.tvErrors.Name = "tvErrors";
            this.tvErrors.Size = new System.Drawing.Size(484, 261);
            this.tvErrors.TabIndex = 0;
            // 
            // ErrorLogWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 261);
            this.Controls.Add(this.tvErrors);
            this.Name = "ErrorLogWindow";
            this.Text = "Survey Drivers Error Log";
            this.ResumeLayout(false);
        }

        #endregion

        public System.Windows.Forms.TreeView tvErrors;
    }
}
