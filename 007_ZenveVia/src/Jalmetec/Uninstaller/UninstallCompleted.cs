/*
 * A borderless, centred dialog telling the user the uninstall finished, with an Ok button that
 * closes it. On Load it replaces the designer's placeholder text with the product name, taken from
 * the entry assembly's file name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Jalmetec.Uninstaller
{
	public class UninstallCompleted : Form
	{
		private IContainer components;

		private Button button1;

		private Label label1;

		public UninstallCompleted()
		{
			InitializeComponent();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void picLogo_Click(object sender, EventArgs e)
		{
		}

		private void UninstallCompleted_Load(object sender, EventArgs e)
		{
			// Text before the first dot, so an entry file "Jalmetec.Uninstaller.exe" gives
			// "Jalmetec".
			var productName = Path.GetFileName(Assembly.GetEntryAssembly().Location)
				.Split(new[] {'.'})
				.FirstOrDefault();
			label1.Text = productName + " successfully uninstalled.";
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
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button1.Location = new System.Drawing.Point(134, 98);
			this.button1.Margin = new System.Windows.Forms.Padding(2);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(84, 26);
			this.button1.TabIndex = 4;
			this.button1.Text = "Ok";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
			this.label1.Location = new System.Drawing.Point(12, 36);
			this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(288, 26);
			this.label1.TabIndex = 5;
			this.label1.Text = "{Pr} successfully uninstalled.";
			// 
			// UninstallCompleted
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(348, 136);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "UninstallCompleted";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "UninstallCompleted";
			this.Load += new System.EventHandler(this.UninstallCompleted_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
