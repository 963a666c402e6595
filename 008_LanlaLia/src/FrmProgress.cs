/*
 * Shows a top-most progress window during installation, with a message label and a stepped
 * progress bar. Each non-empty SetMessage advances the bar one step and shows the text. An empty
 * message instead shows a completion box and closes the form. The colour style given to the
 * constructor is applied when the form loads, and the form can also ask whether to remove a
 * previously installed agent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CSharpFunctionalExtensions;
using LanlaLia.Utils;
using Jalmetec.Tools;
using PeltaVio;
using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;

namespace LanlaLia
{
    public class FrmProgress : MetroFramework.Forms.MetroForm
    {
        private readonly MetroColorStyle _progressBarColorStyle;
        private IContainer components;
        private MetroLabel lblInstallMsg;
        private MetroStyleManager metroStyleManager1;
        private MetroProgressBar progress;

        /// <summary>
        /// Accepts the colour style as its integer value and forwards it to the typed constructor.
        /// </summary>
        public FrmProgress(int progressBarColorStyle, int totalSteps = 5)
            : this((MetroColorStyle)progressBarColorStyle, totalSteps)
        {
        }

        public FrmProgress(MetroColorStyle progressBarColorStyle, int totalSteps = 5)
        {
            InitializeComponent();
            _progressBarColorStyle = progressBarColorStyle;
            StyleManager = metroStyleManager1;

            // The bar runs from 0 to totalSteps in steps of 1, which overrides the designer's step
            // of 20; with the default 5 steps, five messages fill the bar.
            progress.Minimum = 0;
            progress.Maximum = totalSteps;
            progress.Value = 0;
            progress.Step = 1;
        }

        public void SetMessage(string message)
        {
            try
            {
                // The empty string is the completion signal; a null message takes the else branch.
                if (message == "")
                {
                    ShowInstallComplete();
                    Close();
                }
                else
                {
                    progress.PerformStep();
                    progress.Refresh();
                    lblInstallMsg.Text = message;
                    lblInstallMsg.Refresh();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(message);
                DebugHandler.Write("Error setting message: " + ex);
            }
        }

        public void ShowInstallComplete(int timeoutMilliseconds = 3 * 60 * 1000)
        {
            try
            {
                using var cts = new CancellationTokenSource(timeoutMilliseconds);
                // The box runs on a pool thread and the wait gives up after the timeout, 180000 ms
                // by default. A timeout or any error lands in the catch, which writes to the
                // console, while the box itself can stay open.
                Task.Run(() => MetroMessageBox.Show(!IsDisposed ? this : null, @"Installation Complete!", @"Success", MessageBoxButtons.OK, MessageBoxIcon.None), cts.Token).Wait(cts.Token);
            }
            catch (Exception)
            {
                Console.WriteLine("Installation Complete!");
            }
        }

        public bool UserWantsToUninstall()
        {
            // No owner is passed once the form is disposed or being disposed, so the box can still
            // be shown.
            return MetroMessageBox.Show(!IsDisposed && !Disposing ? this : null,
                                        @"Would you like to uninstall the previous version of the RMM agent?",
                                        @"Previous agent version detected",
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        private void lblInstallMsg_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        private void frmProgress_Load(object sender, EventArgs e)
        {
            metroStyleManager1.Style = _progressBarColorStyle;
            progress.Refresh();
            // Tap sets the icon only when GetIcon yields one; otherwise the designer's icon stays.
            BrandingUtils.GetIcon(InstallerResourceUtils.GetFallbackIconFromResources).Tap(icon => Icon = icon);
        }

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
            var resources = new ComponentResourceManager(typeof(FrmProgress));
            lblInstallMsg = new MetroLabel();
            metroStyleManager1 = new MetroStyleManager(components);
            progress = new MetroProgressBar();
            ((ISupportInitialize)metroStyleManager1).BeginInit();
            SuspendLayout();
            // 
            // lblInstallMsg
            // 
            lblInstallMsg.FontSize = MetroLabelSize.Tall;
            lblInstallMsg.Location = new Point(0, 33);
            lblInstallMsg.Name = "lblInstallMsg";
            lblInstallMsg.Size = new Size(484, 80);
            lblInstallMsg.TabIndex = 1;
            lblInstallMsg.Text = "Please wait. Loading...";
            lblInstallMsg.TextAlign = ContentAlignment.MiddleCenter;
            lblInstallMsg.WrapToLine = true;
            lblInstallMsg.Click += lblInstallMsg_Click;
            // 
            // metroStyleManager1
            // 
            metroStyleManager1.Owner = this;
            // 
            // progress
            // 
            progress.Location = new Point(0, 116);
            progress.Name = "progress";
            progress.ProgressBarStyle = ProgressBarStyle.Blocks;
            progress.Size = new Size(484, 27);
            progress.Step = 20;
            progress.TabIndex = 2;
            // 
            // FrmProgress
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(484, 143);
            Controls.Add(progress);
            Controls.Add(lblInstallMsg);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmProgress";
            Resizable = false;
            Style = MetroColorStyle.Default;
            TopMost = true;
            Load += frmProgress_Load;
            ((ISupportInitialize)metroStyleManager1).EndInit();
            ResumeLayout(false);
        }
    }
}
