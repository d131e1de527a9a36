namespace Agilent.SA.Instrument.Shared.Utils
{
    partial class AmpcorGroupBreakForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AmpcorGroupBreakForm));
            this._btnDetails = new System.Windows.Forms.Button();
            this._btnResume = new System.Windows.Forms.Button();
            this._btnStop = new System.Windows.Forms.Button();
            this._lblTitle = new System.Windows.Forms.Label();
            this._picIcon = new System.Windows.Forms.PictureBox();
            this._lblLine = new System.Windows.Forms.Label();
            this._pnlDetails = new System.Windows.Forms.Panel();
            this._txtBoxDetails = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this._picIcon)).BeginInit();
            this._pnlDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnDetails
            // 
            this._btnDetails.FlatAppearance.BorderSize = 0;
            this._btnDetails.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._btnDetails.Font = new System.Drawing.Font("Segoe UI", 9.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnDetails.ForeColor = System.Drawing.Color.Blue;
            this._btnDetails.Location = new System.Drawing.Point(47, 28);
            this._btnDetails.Name = "_btnDetails";
            this._btnDetails.Size = new System.Drawing.Size(111, 28);
            this._btnDetails.TabIndex = 2;
            this._btnDetails.Text = "Show Details >>";
            this._btnDetails.UseVisualStyleBackColor = true;
            this._btnDetails.Click += new System.EventHandler(this.Details_Click);
            // 
            // _btnResume
            // 
            this._btnResume.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnResume.Font = new System.Drawing.Font("Segoe UI", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnResume.Location = new System.Drawing.Point(2, 59);
            this._btnResume.Name = "_btnResume";
            this._btnResume.Size = new System.Drawing.Size(104, 32);
            this._btnResume.TabIndex = 0;
            this._btnResume.Text = "Resume Scan";
            this._btnResume.UseVisualStyleBackColor = true;
            this._btnResume.Click += new System.EventHandler(this.Button_Click);
            // 
            // _btnStop
            // 
            this._btnStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnStop.Font = new System.Drawing.Font("Segoe UI", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._btnStop.Location = new System.Drawing.Point(112, 59);
            this._btnStop.Name = "_btnStop";
            this._btnStop.Size = new System.Drawing.Size(105, 32);
            this._btnStop.TabIndex = 1;
            this._btnStop.Text = "Stop Scan";
            this._btnStop.UseVisualStyleBackColor = true;
            this._btnStop.Click += new System.EventHandler(this.Button_Click);
            // 
            // _lblTitle
            // 
            this._lblTitle.AutoSize = true;
            this._lblTitle.BackColor = System.Drawing.Color.Transparent;
            this._lblTitle.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblTitle.Location = new System.Drawing.Point(51, 1);
            this._lblTitle.Name = "_lblTitle";
            this._lblTitle.Size = new System.Drawing.Size(67, 21);
            this._lblTitle.TabIndex = 3;
            this._lblTitle.Text = "Range 1";
            // 
            // _picIcon
            // 
            this._picIcon.Image = ((System.Drawing.Image)(resources.GetObject("_picIcon.Image")));
            this._picIcon.Location = new System.Drawing.Point(9, 9);
            this._picIcon.Name = "_picIcon";
            this._picIcon.Size = new System.Drawing.Size(35, 41);
            this._picIcon.TabIndex = 4;
            this._picIcon.TabStop = false;
            // 
            // _lblLine
            // 
            this._lblLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._lblLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._lblLine.Location = new System.Drawing.Point(9, 99);
            this._lblLine.Name = "_lblLine";
            this._lblLine.Size = new System.Drawing.Size(325, 3);
            this._lblLine.TabIndex = 5;
            this._lblLine.Visible = false;
            // 
            // _pnlDetails
            // 
            this._pnlDetails.AutoSize = true;
            this._pnlDetails.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._pnlDetails.Controls.Add(this._txtBoxDetails);
            this._pnlDetails.Location = new System.Drawing.Point(2, 105);
            this._pnlDetails.MaximumSize = new System.Drawing.Size(335, 400);
            this._pnlDetails.MinimumSize = new System.Drawing.Size(200, 100);
            this._pnlDetails.Name = "_pnlDetails";
            this._pnlDetails.Size = new System.Drawing.Size(335, 206);
            this._pnlDetails.TabIndex = 7;
            this._pnlDetails.Visible = false;
            // 
            // _txtBoxDetails
            // 
            this._txtBoxDetails.BackColor = System.Drawing.SystemColors.Control;
            this._txtBoxDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._txtBoxDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this._txtBoxDetails.Location = new System.Drawing.Point(0, 3);
            this._txtBoxDetails.MaximumSize = new System.Drawing.Size(335, 400);
            this._txtBoxDetails.MinimumSize = new System.Drawing.Size(200, 100);
            this._txtBoxDetails.Multiline = true;
            this._txtBoxDetails.Name = "_txtBoxDetails";
            this._txtBoxDetails.ReadOnly = true;
            this._txtBoxDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._txtBoxDetails.Size = new System.Drawing.Size(335, 200);
            this._txtBoxDetails.TabIndex = 2;
            this._txtBoxDetails.Visible = false;
            // 
            // AmpcorGroupBreakForm
            // 
            this.AcceptButton = this._btnResume;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this._btnStop;
            this.ClientSize = new System.Drawing.Size(220, 94);
            this.Controls.Add(this._pnlDetails);
            this.Controls.Add(this._lblLine);
            this.Controls.Add(this._picIcon);
            this.Controls.Add(this._lblTitle);
            this.Controls.Add(this._btnStop);
            this.Controls.Add(this._btnResume);
            this.Controls.Add(this._btnDetails);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AmpcorGroupBreakForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Correction Group";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this._picIcon)).EndInit();
            this._pnlDetails.ResumeLayout(false);
            this._pnlDetails.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button _btnDetails;
        private System.Windows.Forms.Button _btnResume;
        private System.Windows.Forms.Button _btnStop;
        private System.Windows.Forms.Label _lblTitle;
        private System.Windows.Forms.PictureBox _picIcon;
        private System.Windows.Forms.Label _lblLine;
        private System.Windows.Forms.Panel _pnlDetails;
        private System.Windows.Forms.TextBox _txtBoxDetails;
    }
}
