/*
 * Shows an information dialog that explains what the installed application is, who makes it and
 * what data it collects, with the servicing shop's name and install date filled into one
 * paragraph. The constructor builds the controls and translates the flow panel's labels into the
 * language the request service reports. It then fills in the name and date and applies the branded
 * icon if one is available. On Load, the shop's branding color becomes the form's Metro style, and
 * any service or resource failure is logged while the designer text and colors stay.
 */
using System;
using System.Windows.Forms;
using MetroFramework;
using MetroFramework.Controls;
using MetroFramework.Forms;
using Jalmetec.App;
using Jalmetec.Tools;
using Serilog;
using System.Resources;
using System.Threading;
using System.Globalization;
using CSharpFunctionalExtensions;
using Jalmetec.Service.Configuration;

namespace Jalmetec
{
	public class frmAbout : MetroForm
	{
		#region constructor and implementation
		public frmAbout(string name, string date)
		{
			InitializeComponent();
			// Translation must run before the substitution below, because loadLanguage overwrites
			// label text from resources; substituting first would lose the shop name and date
			// whenever a translation for lblWhatIsThis2 exists.
			loadLanguage();
			StyleManager = metroStyleManager1;
			
			// Replace is exact and case-sensitive, so a translated string must spell "<SHOP NAME>"
			// and "<DATE INSTALLED>" exactly as here, or no substitution happens.
			var s = lblWhatIsThis2.Text;
            s = s.Replace("<SHOP NAME>", name);
            s = s.Replace("<DATE INSTALLED>", date);
			lblWhatIsThis2.Text = s;

            // Tap assigns the icon only when GetIcon succeeds; otherwise the icon from the
            // designer resources remains.
            BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources)
                .Tap(icon => Icon = icon);
        }

        private void frmAbout_Load(object sender, EventArgs e)
        {
	        try
	        {
		        var shop = StaticResolver.UserRequestService.Shop;
		        // The numeric branding value is cast directly to a MetroColorStyle; if fetching
		        // the shop fails, the designer's Blue style stays.
		        var color = (MetroColorStyle) shop.BrandingColor;
		        metroStyleManager1.Style = color;
	        }
	        catch (Exception exception)
	        {
		        Log.Error(exception, "Error getting BrandingColor from the service by WCF.");
	        }
        }
        private void loadLanguage()
        {
            try
            {
                var language = StaticResolver.UserRequestService.GetLanguage();
                // Strings come from the assembly that holds frmRequestService, which both dialogs share.
                var rm = new ResourceManager("Jalmetec.App.WinFormStrings", typeof(frmRequestService).Assembly);
                // The culture is set before any lookup so GetString resolves in this language; an
                // unknown culture name throws here and the outer catch logs it, leaving every
                // label in its designer text.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);

                // Only the flow panel's children are translated, with each control's Name as the
                // resource key; a missing key returns null and keeps the designer text, and the
                // inner catch keeps one failing control from stopping the rest.
                foreach (Control control in flowLayoutPanel1.Controls)
                {
                    try
                    {
                        var message = rm.GetString(control.Name);
                        if (message != null)
                        {
                            control.Text = message;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "About Form Load Language Error");
            }
        }

		private void lblAddress_Click_1(object sender, EventArgs e)
		{

		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{

		}

		private void lnkPrivacyPolicy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("https://software-vendor.example/privacy-policy");
		}

		private void lblWhatIsThis2_Click(object sender, EventArgs e)
		{

		}
		#endregion

		#region initial component
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		/// <summary>
		/// BottomUp flow with children added last-to-first puts lblWhatIsThis1 at the top and the
		/// privacy link at the bottom.
		/// </summary>
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.LinkLabel lnkPrivacyPolicy;
		private System.Windows.Forms.Label lblGiveData2;
		private System.Windows.Forms.Label lblGiveData1;
		private System.Windows.Forms.Label lblWhatData2;
		private System.Windows.Forms.Label lblWhatData1;
		private System.Windows.Forms.Label lblWhoMakesThis2;
		private System.Windows.Forms.Label lblWhoMakesThis1;
		private System.Windows.Forms.Label lblWhatIsThis2;
		private System.Windows.Forms.Label lblWhatIsThis1;
	    private MetroFramework.Components.MetroStyleManager metroStyleManager1;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAbout));
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.lnkPrivacyPolicy = new System.Windows.Forms.LinkLabel();
			this.lblGiveData2 = new System.Windows.Forms.Label();
			this.lblGiveData1 = new System.Windows.Forms.Label();
			this.lblWhatData2 = new System.Windows.Forms.Label();
			this.lblWhatData1 = new System.Windows.Forms.Label();
			this.lblWhoMakesThis2 = new System.Windows.Forms.Label();
			this.lblWhoMakesThis1 = new System.Windows.Forms.Label();
			this.lblWhatIsThis2 = new System.Windows.Forms.Label();
			this.lblWhatIsThis1 = new System.Windows.Forms.Label();
			this.metroStyleManager1 = new MetroFramework.Components.MetroStyleManager(this.components);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.flowLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// metroStyleManager1
			// 
			this.metroStyleManager1.Owner = this;
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.Controls.Add(this.lnkPrivacyPolicy);
			this.flowLayoutPanel1.Controls.Add(this.lblGiveData2);
			this.flowLayoutPanel1.Controls.Add(this.lblGiveData1);
			this.flowLayoutPanel1.Controls.Add(this.lblWhatData2);
			this.flowLayoutPanel1.Controls.Add(this.lblWhatData1);
			this.flowLayoutPanel1.Controls.Add(this.lblWhoMakesThis2);
			this.flowLayoutPanel1.Controls.Add(this.lblWhoMakesThis1);
			this.flowLayoutPanel1.Controls.Add(this.lblWhatIsThis2);
			this.flowLayoutPanel1.Controls.Add(this.lblWhatIsThis1);
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.BottomUp;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(20, 49);
			this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.flowLayoutPanel1.MaximumSize = new System.Drawing.Size(705, 0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(662, 706);
			this.flowLayoutPanel1.TabIndex = 0;
			// 
			// lnkPrivacyPolicy
			// 
			this.lnkPrivacyPolicy.AutoSize = true;
			this.lnkPrivacyPolicy.Location = new System.Drawing.Point(4, 656);
			this.lnkPrivacyPolicy.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lnkPrivacyPolicy.MaximumSize = new System.Drawing.Size(585, 0);
			this.lnkPrivacyPolicy.Name = "lnkPrivacyPolicy";
			this.lnkPrivacyPolicy.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lnkPrivacyPolicy.Size = new System.Drawing.Size(102, 50);
			this.lnkPrivacyPolicy.TabIndex = 17;
			this.lnkPrivacyPolicy.TabStop = true;
			this.lnkPrivacyPolicy.Text = "Privacy Policy";
			this.lnkPrivacyPolicy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkPrivacyPolicy_LinkClicked);
			// 
			// lblGiveData2
			// 
			this.lblGiveData2.AutoSize = true;
			this.lblGiveData2.Location = new System.Drawing.Point(4, 486);
			this.lblGiveData2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblGiveData2.MaximumSize = new System.Drawing.Size(585, 0);
			this.lblGiveData2.Name = "lblGiveData2";
			this.lblGiveData2.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lblGiveData2.Size = new System.Drawing.Size(583, 170);
			this.lblGiveData2.TabIndex = 16;
			this.lblGiveData2.Text = resources.GetString("lblGiveData2.Text");
			// 
			// lblGiveData1
			// 
			this.lblGiveData1.AutoSize = true;
			this.lblGiveData1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblGiveData1.Location = new System.Drawing.Point(4, 427);
			this.lblGiveData1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblGiveData1.MaximumSize = new System.Drawing.Size(585, 0);
			this.lblGiveData1.Name = "lblGiveData1";
			this.lblGiveData1.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lblGiveData1.Size = new System.Drawing.Size(488, 59);
			this.lblGiveData1.TabIndex = 15;
			this.lblGiveData1.Text = "Is this data ever given to outside parties?";
			// 
			// lblWhatData2
			// 
			this.lblWhatData2.AutoSize = true;
			this.lblWhatData2.Location = new System.Drawing.Point(4, 337);
			this.lblWhatData2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblWhatData2.MaximumSize = new System.Drawing.Size(585, 0);
			this.lblWhatData2.Name = "lblWhatData2";
			this.lblWhatData2.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lblWhatData2.Size = new System.Drawing.Size(583, 90);
			this.lblWhatData2.TabIndex = 14;
			this.lblWhatData2.Text = "The data being gathered about your machine is directly related to the issues you'" +
    "d experience, such as hardware information, application crash information, and" +
    " hard drive health information. ";
			// 
			// lblWhatData1
			// 
			this.lblWhatData1.AutoSize = true;
			this.lblWhatData1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblWhatData1.Location = new System.Drawing.Point(4, 278);
			this.lblWhatData1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblWhatData1.MaximumSize = new System.Drawing.Size(585, 0);
			this.lblWhatData1.Name = "lblWhatData1";
			this.lblWhatData1.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lblWhatData1.Size = new System.Drawing.Size(311, 59);
			this.lblWhatData1.TabIndex = 13;
			this.lblWhatData1.Text = "What data does it collect?";
			// 
			// lblWhoMakesThis2
			// 
			this.lblWhoMakesThis2.AutoSize = true;
			this.lblWhoMakesThis2.Location = new System.Drawing.Point(4, 188);
			this.lblWhoMakesThis2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblWhoMakesThis2.MaximumSize = new System.Drawing.Size(585, 0);
			this.lblWhoMakesThis2.Name = "lblWhoMakesThis2";
			this.lblWhoMakesThis2.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lblWhoMakesThis2.Size = new System.Drawing.Size(583, 90);
			this.lblWhoMakesThis2.TabIndex = 12;
			this.lblWhoMakesThis2.Text = "This application is called Jalmetec, and is developed by a company named ZenveVia" +
    ". ZenveVia makes software for IT Professionals. You can learn more at software-" +
    "vendor.example.";
			// 
			// lblWhoMakesThis1
			// 
			this.lblWhoMakesThis1.AutoSize = true;
			this.lblWhoMakesThis1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblWhoMakesThis1.Location = new System.Drawing.Point(4, 129);
			this.lblWhoMakesThis1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblWhoMakesThis1.MaximumSize = new System.Drawing.Size(585, 0);
			this.lblWhoMakesThis1.Name = "lblWhoMakesThis1";
			this.lblWhoMakesThis1.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lblWhoMakesThis1.Size = new System.Drawing.Size(339, 59);
			this.lblWhoMakesThis1.TabIndex = 11;
			this.lblWhoMakesThis1.Text = "Who makes the application?";
			// 
			// lblWhatIsThis2
			// 
			this.lblWhatIsThis2.AutoSize = true;
			this.lblWhatIsThis2.Location = new System.Drawing.Point(4, 59);
			this.lblWhatIsThis2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblWhatIsThis2.MaximumSize = new System.Drawing.Size(585, 0);
			this.lblWhatIsThis2.Name = "lblWhatIsThis2";
			this.lblWhatIsThis2.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lblWhatIsThis2.Size = new System.Drawing.Size(575, 70);
			this.lblWhatIsThis2.TabIndex = 10;
	        this.lblWhatIsThis2.Text = "This application was installed by <SHOP NAME> who serviced your computer on <DATE" +
	                                   " INSTALLED> with the intention of detecting issues when they occur.\r\n";
	        this.lblWhatIsThis2.Click += new System.EventHandler(this.lblWhatIsThis2_Click);
			// 
			// lblWhatIsThis1
			// 
			this.lblWhatIsThis1.AutoSize = true;
			this.lblWhatIsThis1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblWhatIsThis1.Location = new System.Drawing.Point(4, 0);
			this.lblWhatIsThis1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblWhatIsThis1.MaximumSize = new System.Drawing.Size(585, 0);
			this.lblWhatIsThis1.Name = "lblWhatIsThis1";
			this.lblWhatIsThis1.Padding = new System.Windows.Forms.Padding(0, 15, 0, 15);
			this.lblWhatIsThis1.Size = new System.Drawing.Size(159, 59);
			this.lblWhatIsThis1.TabIndex = 9;
			this.lblWhatIsThis1.Text = "What is this?";
			// 
			// frmAbout
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(698, 869);
			this.Controls.Add(this.flowLayoutPanel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.MaximumSize = new System.Drawing.Size(698, 1231);
			this.MinimumSize = new System.Drawing.Size(698, 805);
			this.Name = "frmAbout";
			this.Padding = new System.Windows.Forms.Padding(30, 92, 30, 31);
			this.Resizable = false;
			this.Style = MetroFramework.MetroColorStyle.Blue;
			this.Load += new System.EventHandler(this.frmAbout_Load);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		#endregion
	}
}
