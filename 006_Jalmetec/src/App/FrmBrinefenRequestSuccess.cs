/*
 * Confirmation window shown after a request is sent. The constructor builds the designer layout,
 * then applies a style obtained from the user request service, a loaded logo and a branding icon.
 * It also writes the shop's phone number into the message text. Each optional step goes through
 * Result.Tap, so a failed lookup leaves the designer defaults in place. The Close button only
 * closes the form.
 */
using CSharpFunctionalExtensions;
using Jalmetec.App.Utils;
using Jalmetec.Contracts;
using Jalmetec.Tools;
using MetroFramework.Controls;
using Newtonsoft.Json;
using Serilog;
using Jalmetec.Service.Configuration;
using System;
using System.Drawing;
using System.Net.Http;
using System.Windows.Forms;

namespace Jalmetec.App
{
    public class FrmBrinefenRequestSuccess : MetroFramework.Forms.MetroForm
    {
        private readonly IUserRequestService _userRequestService;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private MetroFramework.Components.MetroStyleManager metroStyleManager;
        private PictureBox logoPic;
        private MetroLabel headerLabel;
        private FlowLayoutPanel flowLayoutPanel2;
        private MetroButton closeButton;
        private MetroLabel contentLabel;

        public FrmBrinefenRequestSuccess(IUserRequestService userRequestService)
        {
            _userRequestService = userRequestService;

            // This must run first, because the steps below assign to controls that
            // InitializeComponent creates; before it they are null.
            InitializeComponent();

            MetroStyleProvider.GetStyle(userRequestService).Tap(style =>
            {
                metroStyleManager.Style = style;
                closeButton.Style = style;
            });

            this.StyleManager = metroStyleManager;

            if (LogoLoader.TryGetLogo(out var logo))
            {
                logoPic.Image = logo;
            }

            BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources)
                                  .Tap(icon => Icon = icon);

            // contentLabel.Text holds a "{0}" placeholder set in the designer, and string.Format
            // swaps in the phone number. If GetShopPhone fails, Tap does nothing and the
            // placeholder text stays as it is.
            GetShopPhone().Tap(shopPhone =>
            {
                contentLabel.Text = string.Format(contentLabel.Text, shopPhone);
            });
        }

        /// <summary>
        /// Result.Try turns any exception raised while reading Shop.PhoneNumber, such as one caused
        /// by a null Shop, into a failed Result, so it does not escape the constructor.
        /// </summary>
        private Result<string> GetShopPhone()
        {
            return Result.Try(() =>
            {
                return _userRequestService.Shop.PhoneNumber;
            });
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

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
            components = new System.ComponentModel.Container();
            metroStyleManager = new MetroFramework.Components.MetroStyleManager(components);
            logoPic = new PictureBox();
            headerLabel = new MetroLabel();
            flowLayoutPanel2 = new FlowLayoutPanel();
            contentLabel = new MetroLabel();
            closeButton = new MetroButton();
            ((System.ComponentModel.ISupportInitialize)metroStyleManager).BeginInit();
            ((System.ComponentModel.ISupportInitialize)logoPic).BeginInit();
            flowLayoutPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // metroStyleManager
            // 
            metroStyleManager.Owner = null;
            // 
            // logoPic
            // 
            logoPic.Anchor = AnchorStyles.Top;
            logoPic.Image = Properties.Resources.jalmetec;
            logoPic.Location = new Point(4, 4);
            logoPic.Margin = new Padding(4, 4, 4, 40);
            logoPic.Name = "logoPic";
            logoPic.Size = new Size(393, 100);
            logoPic.SizeMode = PictureBoxSizeMode.Zoom;
            logoPic.TabIndex = 5;
            logoPic.TabStop = false;
            // 
            // headerLabel
            // 
            headerLabel.Anchor = AnchorStyles.Top;
            headerLabel.AutoSize = true;
            headerLabel.FontSize = MetroFramework.MetroLabelSize.Tall;
            headerLabel.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            headerLabel.Location = new Point(93, 144);
            headerLabel.Margin = new Padding(3, 0, 3, 30);
            headerLabel.Name = "headerLabel";
            headerLabel.Size = new Size(214, 25);
            headerLabel.TabIndex = 53;
            headerLabel.Text = "Request sent succesfully";
            headerLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // flowLayoutPanel2
            // 
            flowLayoutPanel2.Controls.Add(logoPic);
            flowLayoutPanel2.Controls.Add(headerLabel);
            flowLayoutPanel2.Controls.Add(contentLabel);
            flowLayoutPanel2.Controls.Add(closeButton);
            flowLayoutPanel2.Dock = DockStyle.Fill;
            flowLayoutPanel2.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel2.Location = new Point(20, 60);
            flowLayoutPanel2.Name = "flowLayoutPanel2";
            flowLayoutPanel2.Size = new Size(420, 421);
            flowLayoutPanel2.TabIndex = 58;
            // 
            // contentLabel
            // 
            contentLabel.Anchor = AnchorStyles.Top;
            contentLabel.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            contentLabel.Location = new Point(63, 199);
            contentLabel.Margin = new Padding(3, 0, 3, 30);
            contentLabel.Name = "contentLabel";
            contentLabel.Size = new Size(275, 90);
            contentLabel.TabIndex = 54;
            contentLabel.Text = "Thank you. We will be in touch with you shortly. For emergencies please call {0}";
            contentLabel.TextAlign = ContentAlignment.TopCenter;
            contentLabel.WrapToLine = true;
            // 
            // closeButton
            // 
            closeButton.Anchor = AnchorStyles.Top;
            closeButton.FontSize = MetroFramework.MetroButtonSize.Tall;
            closeButton.Highlight = true;
            closeButton.Location = new Point(135, 322);
            closeButton.Name = "closeButton";
            closeButton.Size = new Size(131, 54);
            closeButton.TabIndex = 8;
            closeButton.Text = "Close";
            closeButton.UseSelectable = true;
            closeButton.Click += closeButton_Click;
            // 
            // FrmBrinefenRequestSuccess
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            ClientSize = new Size(460, 501);
            Controls.Add(flowLayoutPanel2);
            Name = "FrmBrinefenRequestSuccess";
            ((System.ComponentModel.ISupportInitialize)metroStyleManager).EndInit();
            ((System.ComponentModel.ISupportInitialize)logoPic).EndInit();
            flowLayoutPanel2.ResumeLayout(false);
            flowLayoutPanel2.PerformLayout();
            ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
