/*
 * Asks the user to restart the computer after an installation step, offering to restart now or
 * later. Restart now records Yes and starts an immediate restart. Restart later records No and
 * ends the application. SetMessage replaces the default label text and can be called from any
 * thread, and the logo and icon load when the form opens.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CSharpFunctionalExtensions;
using LanlaLia.Utils;
using Jalmetec.Tools;
using PeltaVio;
using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;
using MetroFramework.Forms;
using ZenveVia.Common.Tools;

namespace LanlaLia
{
    public class FrmRebootRequired : MetroForm
    {
        private IContainer components;
        private MetroLabel metroLabel1;
        private PictureBox picLogo;
        private Button button1;
        private Button button2;
        private MetroStyleManager metroStyleManager1;

        public FrmRebootRequired(InstallationConfig installationConfig)
        {
            InitializeComponent();
            StyleManager = metroStyleManager1;
            metroStyleManager1.Style = (MetroColorStyle)installationConfig.StyleColor;
        }

        public void SetMessage(string message)
        {
            if (metroLabel1.InvokeRequired)
            {
                // Calls itself again on the label's UI thread through Invoke, so the text is
                // always set there.
                metroLabel1.Invoke(new Action(() => { SetMessage(message); }));
            }
            else
            {
                metroLabel1.Text = message;
            }
        }

        #region forms' methods

        public static void RebootNow()
        {
            // /r restarts, /t 0 means no delay, /d p:0:0 marks the restart as planned, and /c
            // gives the comment that is shown.
            Process.Start("shutdown.exe", "/r /t 0 /d p:0:0 /c \"Planned restart by RMM Agent Installer\"");
        }

        private void RebootNowClick(object sender, EventArgs e)
        {
            DebugHandler.Write("The user has chosen to reboot a computer NOW.");
            DialogResult = DialogResult.Yes;
            RebootNow();
        }

        private void RebootLater(object sender, EventArgs e)
        {
            DebugHandler.Write("The user has chosen to reboot a computer LATER.");
            // Enter and Escape both trigger this handler, since this button is the form's accept
            // and cancel button.
            DialogResult = DialogResult.No;
            Application.Exit();
        }

        private void frmRebootRequired_Load(object sender, EventArgs e)
        {
            // A missing or unreadable logo is ignored, so the form still opens with an empty
            // picture box.
            try
            {
                var logoPath = PathUtils.ToProgramDataPath(@$"Images\logo.png");
                picLogo.Image = ImageUtils.LoadImage(logoPath);
            }
            catch (Exception)
            {
            }
            
            BrandingUtils.GetIcon(InstallerResourceUtils.GetFallbackIconFromResources).Tap(icon => Icon = icon);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            metroLabel1 = new MetroLabel();
            picLogo = new PictureBox();
            button1 = new Button();
            button2 = new Button();
            metroStyleManager1 = new MetroStyleManager(components);
            ((ISupportInitialize)picLogo).BeginInit();
            ((ISupportInitialize)metroStyleManager1).BeginInit();
            SuspendLayout();
            // 
            // metroLabel1
            // 
            metroLabel1.FontWeight = MetroLabelWeight.Regular;
            metroLabel1.Location = new Point(40, 178);
            metroLabel1.Margin = new Padding(4, 0, 4, 0);
            metroLabel1.Name = "metroLabel1";
            metroLabel1.Size = new Size(842, 60);
            metroLabel1.Style = MetroColorStyle.Purple;
            metroLabel1.TabIndex = 1;
            metroLabel1.Text = ".NET Framework 4.6.2 was installed and the computer needs to be restarted.";
            metroLabel1.TextAlign = ContentAlignment.TopCenter;
            metroLabel1.WrapToLine = true;
            // 
            // picLogo
            // 
            picLogo.Location = new Point(181, 35);
            picLogo.Margin = new Padding(4, 5, 4, 5);
            picLogo.Name = "picLogo";
            picLogo.Size = new Size(566, 118);
            picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            picLogo.TabIndex = 2;
            picLogo.TabStop = false;
            // 
            // button1
            // 
            button1.BackColor = Color.FromArgb(224, 224, 224);
            button1.DialogResult = DialogResult.Cancel;
            button1.FlatStyle = FlatStyle.Flat;
            button1.Location = new Point(488, 242);
            button1.Margin = new Padding(3, 4, 3, 4);
            button1.Name = "button1";
            button1.Size = new Size(155, 55);
            button1.TabIndex = 3;
            button1.Text = "Restart later";
            button1.UseVisualStyleBackColor = false;
            button1.Click += RebootLater;
            // 
            // button2
            // 
            button2.BackColor = Color.FromArgb(224, 224, 224);
            button2.DialogResult = DialogResult.Cancel;
            button2.FlatStyle = FlatStyle.Flat;
            button2.Location = new Point(280, 242);
            button2.Margin = new Padding(3, 4, 3, 4);
            button2.Name = "button2";
            button2.Size = new Size(155, 55);
            button2.TabIndex = 4;
            button2.Text = "Restart now";
            button2.UseVisualStyleBackColor = false;
            button2.Click += RebootNowClick;
            // 
            // metroStyleManager1
            // 
            metroStyleManager1.Owner = this;
            // 
            // FrmRebootRequired
            // 
            AcceptButton = button1;
            AutoScaleDimensions = new SizeF(9F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            CancelButton = button1;
            ClientSize = new Size(922, 326);
            ControlBox = false;
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(picLogo);
            Controls.Add(metroLabel1);
            Margin = new Padding(3, 4, 3, 4);
            Name = "FrmRebootRequired";
            Padding = new Padding(22, 75, 22, 25);
            Resizable = false;
            ShowInTaskbar = false;
            TopMost = true;
            Load += frmRebootRequired_Load;
            ((ISupportInitialize)picLogo).EndInit();
            ((ISupportInitialize)metroStyleManager1).EndInit();
            ResumeLayout(false);
        }
    }
}
