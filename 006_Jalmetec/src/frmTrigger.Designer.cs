namespace Jalmetec
{
    partial class frmTrigger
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTrigger));
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.metroLabel1 = new MetroFramework.Controls.MetroLabel();
            this.lblTriggerMsg = new System.Windows.Forms.Label();
            this.btnRequest = new MetroFramework.Controls.MetroButton();
            this.metroLabel2 = new MetroFramework.Controls.MetroLabel();
            this.lblInstalledBy = new MetroFramework.Controls.MetroLabel();
            this.lblShopName = new MetroFramework.Controls.MetroLabel();
            this.lblAddress = new MetroFramework.Controls.MetroLabel();
            this.metroStyleManager1 = new MetroFramework.Components.MetroStyleManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // picLogo
            // 
            this.picLogo.Image = global::Jalmetec.App.Properties.Resources.jalmetec;
            this.picLogo.Location = new System.Drawing.Point(18, 34);
            this.picLogo.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(450, 92);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogo.TabIndex = 0;
            this.picLogo.TabStop = false;
            // 
            // metroLabel1
            // 
            this.metroLabel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.metroLabel1.Location = new System.Drawing.Point(12, 142);
            this.metroLabel1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.metroLabel1.Name = "metroLabel1";
            this.metroLabel1.Size = new System.Drawing.Size(474, 2);
            this.metroLabel1.Style = MetroFramework.MetroColorStyle.Blue;
            this.metroLabel1.TabIndex = 1;
            // 
            // lblTriggerMsg
            // 
            this.lblTriggerMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lblTriggerMsg.AutoSize = true;
            this.lblTriggerMsg.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.lblTriggerMsg.Location = new System.Drawing.Point(12, 163);
            this.lblTriggerMsg.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTriggerMsg.MaximumSize = new System.Drawing.Size(472, 0);
            this.lblTriggerMsg.MinimumSize = new System.Drawing.Size(472, 0);
            this.lblTriggerMsg.Name = "lblTriggerMsg";
            this.lblTriggerMsg.Padding = new System.Windows.Forms.Padding(0, 0, 0, 31);
            this.lblTriggerMsg.Size = new System.Drawing.Size(472, 60);
            this.lblTriggerMsg.TabIndex = 4;
            this.lblTriggerMsg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.lblTriggerMsg.Click += new System.EventHandler(this.lblTriggerMsg_Click_2);
            // 
            // btnRequest
            // 
            this.btnRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRequest.AutoSize = true;
            this.btnRequest.FontSize = MetroFramework.MetroButtonSize.Tall;
            this.btnRequest.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRequest.Location = new System.Drawing.Point(100, 272);
            this.btnRequest.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnRequest.Name = "btnRequest";
            this.btnRequest.Size = new System.Drawing.Size(302, 72);
            this.btnRequest.TabIndex = 18;
            this.btnRequest.TabStop = false;
            this.btnRequest.Text = "Request Service";
            this.btnRequest.Theme = MetroFramework.MetroThemeStyle.Light;
            this.btnRequest.UseSelectable = true;
            this.btnRequest.Click += new System.EventHandler(this.btnRequest_Click);
            // 
            // metroLabel2
            // 
            this.metroLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.metroLabel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.metroLabel2.Location = new System.Drawing.Point(12, 366);
            this.metroLabel2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.metroLabel2.Name = "metroLabel2";
            this.metroLabel2.Size = new System.Drawing.Size(474, 2);
            this.metroLabel2.Style = MetroFramework.MetroColorStyle.Blue;
            this.metroLabel2.TabIndex = 19;
            // 
            // lblInstalledBy
            // 
            this.lblInstalledBy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblInstalledBy.Location = new System.Drawing.Point(12, 386);
            this.lblInstalledBy.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInstalledBy.Name = "lblInstalledBy";
            this.lblInstalledBy.Size = new System.Drawing.Size(141, 86);
            this.lblInstalledBy.TabIndex = 20;
            this.lblInstalledBy.Text = "Installed by: ";
            this.lblInstalledBy.WrapToLine = true;
            // 
            // lblShopName
            // 
            this.lblShopName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblShopName.Location = new System.Drawing.Point(171, 388);
            this.lblShopName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblShopName.Name = "lblShopName";
            this.lblShopName.Size = new System.Drawing.Size(336, 29);
            this.lblShopName.TabIndex = 21;
            this.lblShopName.Text = "Sample Repair Shop";
            // 
            // lblAddress
            // 
            this.lblAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblAddress.Location = new System.Drawing.Point(170, 417);
            this.lblAddress.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(318, 82);
            this.lblAddress.TabIndex = 22;
            this.lblAddress.Text = "100 Example St\r\nSampletown, 12345, CA";
            this.lblAddress.WrapToLine = true;
            this.lblAddress.Click += new System.EventHandler(this.lblAddress_Click_1);
            // 
            // metroStyleManager1
            // 
            this.metroStyleManager1.Owner = this;
            // 
            // frmTrigger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(502, 514);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.lblShopName);
            this.Controls.Add(this.lblInstalledBy);
            this.Controls.Add(this.metroLabel2);
            this.Controls.Add(this.btnRequest);
            this.Controls.Add(this.lblTriggerMsg);
            this.Controls.Add(this.metroLabel1);
            this.Controls.Add(this.picLogo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTrigger";
            this.Padding = new System.Windows.Forms.Padding(30, 92, 0, 31);
            this.Resizable = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Style = MetroFramework.MetroColorStyle.Blue;
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmTrigger_FormClosed);
            this.Load += new System.EventHandler(this.frmTrigger_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.PictureBox picLogo;
        private MetroFramework.Controls.MetroLabel metroLabel1;
        private System.Windows.Forms.Label lblTriggerMsg;
        private MetroFramework.Controls.MetroButton btnRequest;
        private MetroFramework.Controls.MetroLabel metroLabel2;
        private MetroFramework.Controls.MetroLabel lblInstalledBy;
        private MetroFramework.Controls.MetroLabel lblShopName;
        private MetroFramework.Controls.MetroLabel lblAddress;
        private MetroFramework.Components.MetroStyleManager metroStyleManager1;
    }
}
