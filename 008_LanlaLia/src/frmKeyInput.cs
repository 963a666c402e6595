using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CSharpFunctionalExtensions;
using LanlaLia.Utils;
using Jalmetec.Tools;
using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;
using MetroFramework.Forms;

namespace LanlaLia
{
    public class frmKeyInput : MetroForm
    {
        private readonly InstallationConfig _installationConfig;

        /// <summary>
        /// Set only when the dialog closes with OK: either "" or four hyphen-joined groups.
        /// </summary>
        public string key;

        private IContainer components;
        private MetroLabel metroLabel1;
        private MetroButton btnSetKey;
        private MetroTextBox txtkey4;
        private MetroStyleManager metroStyleManager1;
        private MetroLabel metroLabel4;
        private MetroLabel metroLabel3;
        private MetroLabel metroLabel2;
        private MetroTextBox txtkey3;
        private MetroTextBox txtkey2;
        private MetroTextBox txtkey1;

        public frmKeyInput(InstallationConfig installationConfig)
        {
            _installationConfig = installationConfig;
            InitializeComponent();
            // Must follow InitializeComponent, which creates metroStyleManager1.
            StyleManager = metroStyleManager1;
        }

        private void frmKeyInput_Load(object sender, EventArgs e)
        {
            metroStyleManager1.Style = (MetroFramework.MetroColorStyle)_installationConfig.StyleColor;
            // The icon is replaced only on success; otherwise the resource icon from
            // InitializeComponent stays.
            BrandingUtils.GetIcon(InstallerResourceUtils.GetFallbackIconFromResources).Tap(ci => Icon = ci);
        }

        private void txtkey1_TextChanged(object sender, EventArgs e)
        {
            // Hyphens are stripped only in this box, so a pasted "ABC-DEF-GHI-JKL" passes
            // "DEFGHIJKL" to box 2, which spills on in turn.
            var replacedText = txtkey1.Text.Replace("-", "");
            if (txtkey1.Text.Length == 3)
            {
                txtkey2.Focus();
            }
            else if (txtkey1.Text.Length > 3)
            {
                var note = replacedText.Substring(0, 3);
                var note2 = replacedText.Substring(3, replacedText.Length - 3);
                // The spill is written before this box is trimmed, so later boxes settle first and
                // the last focus call comes from the earliest box.
                txtkey2.Text = note2;
                txtkey1.Text = note;
            }
        }

        private void txtkey2_TextChanged(object sender, EventArgs e)
        {
            if (txtkey2.Text.Length == 3)
            {
                txtkey3.Focus();
            }
            else if (txtkey2.Text.Length > 3)
            {
                var note = txtkey2.Text.Substring(0, 3);
                var note2 = txtkey2.Text.Substring(3, txtkey2.Text.Length - 3);
                txtkey3.Text = note2;
                txtkey2.Text = note;
            }
            else
            {
                // An emptied box sends focus back, so backspace walks through the boxes.
                if (txtkey2.Text.Length == 0)
                {
                    txtkey1.Focus();
                }
            }
        }

        private void txtkey3_TextChanged(object sender, EventArgs e)
        {
            if (txtkey3.Text.Length == 3)
            {
                txtkey4.Focus();
            }
            else if (txtkey3.Text.Length > 3)
            {
                var note = txtkey3.Text.Substring(0, 3);
                var note2 = txtkey3.Text.Substring(3, txtkey3.Text.Length - 3);
                txtkey4.Text = note2;
                txtkey3.Text = note;
            }
            else
            {
                if (txtkey3.Text.Length == 0)
                {
                    txtkey2.Focus();
                }
            }
        }

        /// <summary>
        /// This box has no spill branch; extra characters stay here and count toward the total
        /// checked on Set Key.
        /// </summary>
        private void txtkey4_TextChanged(object sender, EventArgs e)
        {
            if (txtkey4.Text.Length == 3)
            {
                btnSetKey.Focus();
            }
            else
            {
                if (txtkey4.Text.Length == 0)
                {
                    txtkey3.Focus();
                }
            }
        }

        private void btnSetKey_Click(object sender, EventArgs e)
        {
            // "*" lets empty boxes pass, so the all-empty case below can still be accepted.
            Regex regex = new Regex("^[a-zA-Z0-9]*$");
            if (!regex.IsMatch(txtkey1.Text) || !regex.IsMatch(txtkey2.Text) || !regex.IsMatch(txtkey3.Text) || !regex.IsMatch(txtkey4.Text))
            {
                MessageBox.Show("ERROR: Only alphanumeric characters can be used in the key");
            }
            else if (txtkey1.Text.Length + txtkey2.Text.Length + txtkey3.Text.Length + txtkey4.Text.Length == 0)
            {
                key = "";
                DialogResult = DialogResult.OK;
            }
            else if (txtkey1.Text.Length + txtkey2.Text.Length + txtkey3.Text.Length + txtkey4.Text.Length != 12)
            {
                MessageBox.Show("ERROR: Not enough characters");
            }
            else
            {
                // Yields 15 characters, e.g. "ABC-DEF-GHI-JKL".
                key = txtkey1.Text + "-" + txtkey2.Text + "-" + txtkey3.Text + "-" + txtkey4.Text;
                DialogResult = DialogResult.OK;
            }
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmKeyInput));
            metroLabel1 = new MetroLabel();
            btnSetKey = new MetroButton();
            txtkey4 = new MetroTextBox();
            metroStyleManager1 = new MetroStyleManager(components);
            metroLabel4 = new MetroLabel();
            txtkey3 = new MetroTextBox();
            metroLabel3 = new MetroLabel();
            txtkey2 = new MetroTextBox();
            metroLabel2 = new MetroLabel();
            txtkey1 = new MetroTextBox();
            ((ISupportInitialize)metroStyleManager1).BeginInit();
            SuspendLayout();
            // 
            // metroLabel1
            // 
            metroLabel1.AutoSize = true;
            metroLabel1.FontWeight = MetroLabelWeight.Regular;
            metroLabel1.Location = new Point(23, 28);
            metroLabel1.Name = "metroLabel1";
            metroLabel1.Size = new Size(279, 19);
            metroLabel1.Style = MetroColorStyle.Purple;
            metroLabel1.TabIndex = 0;
            metroLabel1.Text = "Please enter your Emsioft Anti-Malware key:";
            // 
            // btnSetKey
            // 
            btnSetKey.Highlight = true;
            btnSetKey.Location = new Point(246, 104);
            btnSetKey.Name = "btnSetKey";
            btnSetKey.Size = new Size(77, 29);
            btnSetKey.TabIndex = 4;
            btnSetKey.Text = "Set Key";
            btnSetKey.UseSelectable = true;
            btnSetKey.Click += new EventHandler(btnSetKey_Click);
            // 
            // txtkey4
            // 
            txtkey4.Lines = new string[0];
            txtkey4.Location = new Point(273, 63);
            txtkey4.MaxLength = 20;
            txtkey4.Name = "txtkey4";
            txtkey4.PasswordChar = '\0';
            txtkey4.ScrollBars = ScrollBars.None;
            txtkey4.SelectedText = "";
            txtkey4.Size = new Size(50, 23);
            txtkey4.Style = MetroColorStyle.Purple;
            txtkey4.TabIndex = 3;
            txtkey4.UseCustomBackColor = true;
            txtkey4.UseSelectable = true;
            txtkey4.TextChanged += new EventHandler(txtkey4_TextChanged);
            // 
            // metroStyleManager1
            // 
            metroStyleManager1.Owner = this;
            // 
            // metroLabel4
            // 
            metroLabel4.AutoSize = true;
            metroLabel4.Location = new Point(249, 65);
            metroLabel4.Name = "metroLabel4";
            metroLabel4.Size = new Size(15, 19);
            metroLabel4.Style = MetroColorStyle.Purple;
            metroLabel4.TabIndex = 8;
            metroLabel4.Text = "-";
            // 
            // txtkey3
            // 
            txtkey3.Lines = new string[0];
            txtkey3.Location = new Point(190, 63);
            txtkey3.MaxLength = 20;
            txtkey3.Name = "txtkey3";
            txtkey3.PasswordChar = '\0';
            txtkey3.ScrollBars = ScrollBars.None;
            txtkey3.SelectedText = "";
            txtkey3.Size = new Size(50, 23);
            txtkey3.Style = MetroColorStyle.Purple;
            txtkey3.TabIndex = 2;
            txtkey3.UseCustomBackColor = true;
            txtkey3.UseSelectable = true;
            txtkey3.TextChanged += new EventHandler(txtkey3_TextChanged);
            // 
            // metroLabel3
            // 
            metroLabel3.AutoSize = true;
            metroLabel3.Location = new Point(166, 65);
            metroLabel3.Name = "metroLabel3";
            metroLabel3.Size = new Size(15, 19);
            metroLabel3.Style = MetroColorStyle.Purple;
            metroLabel3.TabIndex = 7;
            metroLabel3.Text = "-";
            // 
            // txtkey2
            // 
            txtkey2.Lines = new string[0];
            txtkey2.Location = new Point(107, 63);
            txtkey2.MaxLength = 20;
            txtkey2.Name = "txtkey2";
            txtkey2.PasswordChar = '\0';
            txtkey2.ScrollBars = ScrollBars.None;
            txtkey2.SelectedText = "";
            txtkey2.Size = new Size(50, 23);
            txtkey2.Style = MetroColorStyle.Purple;
            txtkey2.TabIndex = 1;
            txtkey2.UseCustomBackColor = true;
            txtkey2.UseSelectable = true;
            txtkey2.TextChanged += new EventHandler(txtkey2_TextChanged);
            // 
            // metroLabel2
            // 
            metroLabel2.AutoSize = true;
            metroLabel2.Location = new Point(83, 65);
            metroLabel2.Name = "metroLabel2";
            metroLabel2.Size = new Size(15, 19);
            metroLabel2.Style = MetroColorStyle.Purple;
            metroLabel2.TabIndex = 6;
            metroLabel2.Text = "-";
            // 
            // txtkey1
            // 
            txtkey1.Lines = new string[0];
            txtkey1.Location = new Point(24, 63);
            txtkey1.MaxLength = 20;
            txtkey1.Name = "txtkey1";
            txtkey1.PasswordChar = '\0';
            txtkey1.ScrollBars = ScrollBars.None;
            txtkey1.SelectedText = "";
            txtkey1.Size = new Size(50, 23);
            txtkey1.Style = MetroColorStyle.Purple;
            txtkey1.TabIndex = 0;
            txtkey1.UseCustomBackColor = true;
            txtkey1.UseSelectable = true;
            txtkey1.TextChanged += new EventHandler(txtkey1_TextChanged);
            // 
            // frmKeyInput
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(349, 144);
            Controls.Add(metroLabel4);
            Controls.Add(metroLabel3);
            Controls.Add(metroLabel2);
            Controls.Add(txtkey4);
            Controls.Add(txtkey3);
            Controls.Add(txtkey2);
            Controls.Add(btnSetKey);
            Controls.Add(txtkey1);
            Controls.Add(metroLabel1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmKeyInput";
            Resizable = false;
            Style = MetroColorStyle.Purple;
            Load += new EventHandler(frmKeyInput_Load);
            ((ISupportInitialize)metroStyleManager1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
