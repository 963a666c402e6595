/*
 * Presents a small dialog for editing a contact name, email and phone, prefilled from the
 * constructor's arguments. On Load it translates its controls using the service's language and
 * applies the shop's branding color to the form and the save button. The Save button sets the
 * result to OK. A caller then reads the edited values through get_name, get_email and get_phone,
 * and can reveal a warning label through ShowWarningFiled.
 */
using System;
using System.Windows.Forms;
using MetroFramework.Controls;
using MetroFramework.Forms;
using Jalmetec.App;
using Jalmetec.Tools;
using Serilog;
using System.Resources;
using CSharpFunctionalExtensions;
using MetroFramework;
using MetroFramework.Drawing;
using Jalmetec.Service.Configuration;
using System.Drawing;
using System.Threading;
using System.Globalization;

namespace Jalmetec
{
	public class frmCustomerContactInfo : MetroForm
	{
		public frmCustomerContactInfo(string name, string phone, string email)
		{
			InitializeComponent();
			StyleManager = metroStyleManager1;
			txtDeviceEmail.Text = email;
			txtDeviceName.Text = name;
			txtDevicePhone.Text = phone;
            // Starts as Cancel, so only the Save button changes the result to OK.
            DialogResult = DialogResult.Cancel;
        }
        private void frmCustomerContactInfo_Load(object sender, EventArgs e)
		{
			
			try
			{
				// load_language_strings catches and logs its own errors, so a translation failure
				// still lets the branding steps below run.
				load_language_strings();
                var shop = StaticResolver.UserRequestService.Shop;
                var color = (MetroColorStyle)shop.BrandingColor;
                metroStyleManager1.Style = color;
                // GetStyleColor maps the style to its accent color so the save button matches the
                // form; the designer's UseCustomBackColor lets that back color show instead of the
                // theme's.
                var buttonColor = MetroPaint.GetStyleColor(color);
                btnSaveContactInfo.BackColor = buttonColor;
            }
			catch (Exception ex)
			{

			}
			// Kept outside the try so the branded icon is still applied when the service or
			// branding lookup throws, which the catch above swallows silently.
			BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources)
			 .Tap(icon => Icon = icon);
		}
		/// <summary>
		/// Shows or hides the red "Fill out all data fields" label, which starts hidden; nothing in
		/// this form changes it, so the caller decides when it appears.
		/// </summary>
		public bool ShowWarningFiled {
			get
			{
				return lblWarningFiled.Visible;
			}
			set
			{
				lblWarningFiled.Visible = value;
			}
		}

		#region button actions
		private void btnSaveContactInfo_Click(object sender, EventArgs e)
		{
			// On a form shown modally, setting DialogResult closes it and returns OK from
			// ShowDialog; the entered text is then read through the getters.
			this.DialogResult = DialogResult.OK;
		}
		private void btnCancelContactSave_Click(object sender, EventArgs e)
		{
            this.DialogResult = DialogResult.Cancel;
        }
		#endregion
        
		#region getter setter
		/// <summary>
		/// The getters return the boxes' text as typed, with no trimming or validation.
		/// </summary>
		public string get_email()
		{
			return txtDeviceEmail.Text;
		}
		public string get_phone()
		{
			return txtDevicePhone.Text;
		}
		public string get_name()
		{
			return txtDeviceName.Text;
		}
        #endregion
        private void txtDevicePhone_TextChanged(object sender, EventArgs e)
        {

        }
        #region language
        public void load_language_strings()
		{
            try
            {
                string message;
                var rm = new System.Resources.ResourceManager("Jalmetec.App.WinFormStrings", typeof(frmRequestService).Assembly);
                var language = StaticResolver.UserRequestService.GetLanguage();
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);

                // Walks only the form's direct children, which here are all its labels, text boxes
                // and the save button; each Name is the resource key and a null lookup keeps the
                // current text.
                foreach (Control control in Controls)
                {
                    try
                    {
                        message = rm.GetString(control.Name);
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
			catch(Exception e)
			{
				Log.Error(e, "Jalmetec - Request Form Language Load Error");
			}
		}
		#endregion

		#region Initial Components
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private MetroFramework.Components.MetroStyleManager metroStyleManager1;
		private MetroButton btnSaveContactInfo;
		private TextBox txtDevicePhone;
		private TextBox txtDeviceEmail;
		private TextBox txtDeviceName;
		private Label lblDeviceEmail;
		private Label lblDevicePhone;
		private Label lblDeviceName;
		private Label lblConfirmContact;
		private Label lblWarningFiled;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components owns metroStyleManager1, so disposing it also releases the style manager.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCustomerContactInfo));
            this.metroStyleManager1 = new MetroFramework.Components.MetroStyleManager(this.components);
            this.btnSaveContactInfo = new MetroFramework.Controls.MetroButton();
            this.lblConfirmContact = new System.Windows.Forms.Label();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.lblDevicePhone = new System.Windows.Forms.Label();
            this.lblDeviceEmail = new System.Windows.Forms.Label();
            this.txtDeviceName = new System.Windows.Forms.TextBox();
            this.txtDeviceEmail = new System.Windows.Forms.TextBox();
            this.txtDevicePhone = new System.Windows.Forms.TextBox();
            this.lblWarningFiled = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // metroStyleManager1
            // 
            this.metroStyleManager1.Owner = this;
            // 
            // btnSaveContactInfo
            // 
            this.btnSaveContactInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(69)))), ((int)(((byte)(167)))));
            this.btnSaveContactInfo.FontWeight = MetroFramework.MetroButtonWeight.Regular;
            this.btnSaveContactInfo.ForeColor = System.Drawing.Color.White;
            this.btnSaveContactInfo.Location = new System.Drawing.Point(198, 210);
            this.btnSaveContactInfo.Margin = new System.Windows.Forms.Padding(2);
            this.btnSaveContactInfo.Name = "btnSaveContactInfo";
            this.btnSaveContactInfo.Size = new System.Drawing.Size(158, 39);
            this.btnSaveContactInfo.TabIndex = 3;
            this.btnSaveContactInfo.TabStop = false;
            this.btnSaveContactInfo.Text = "Update";
            this.btnSaveContactInfo.UseCustomBackColor = true;
            this.btnSaveContactInfo.UseCustomForeColor = true;
            this.btnSaveContactInfo.UseSelectable = true;
            this.btnSaveContactInfo.Click += new System.EventHandler(this.btnSaveContactInfo_Click);
            // 
            // lblConfirmContact
            // 
            this.lblConfirmContact.Font = new System.Drawing.Font("Segoe UI Semibold", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConfirmContact.ForeColor = System.Drawing.Color.Black;
            this.lblConfirmContact.Location = new System.Drawing.Point(19, 26);
            this.lblConfirmContact.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblConfirmContact.Name = "lblConfirmContact";
            this.lblConfirmContact.Size = new System.Drawing.Size(337, 27);
            this.lblConfirmContact.TabIndex = 7;
            this.lblConfirmContact.Text = "Update Your Contact Information";
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceName.ForeColor = System.Drawing.Color.Black;
            this.lblDeviceName.Location = new System.Drawing.Point(13, 71);
            this.lblDeviceName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.Size = new System.Drawing.Size(69, 27);
            this.lblDeviceName.TabIndex = 8;
            this.lblDeviceName.Text = "Name";
            // 
            // lblDevicePhone
            // 
            this.lblDevicePhone.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDevicePhone.ForeColor = System.Drawing.Color.Black;
            this.lblDevicePhone.Location = new System.Drawing.Point(13, 161);
            this.lblDevicePhone.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDevicePhone.Name = "lblDevicePhone";
            this.lblDevicePhone.Size = new System.Drawing.Size(78, 27);
            this.lblDevicePhone.TabIndex = 9;
            this.lblDevicePhone.Text = "Phone";
            // 
            // lblDeviceEmail
            // 
            this.lblDeviceEmail.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceEmail.ForeColor = System.Drawing.Color.Black;
            this.lblDeviceEmail.Location = new System.Drawing.Point(13, 117);
            this.lblDeviceEmail.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDeviceEmail.Name = "lblDeviceEmail";
            this.lblDeviceEmail.Size = new System.Drawing.Size(78, 27);
            this.lblDeviceEmail.TabIndex = 10;
            this.lblDeviceEmail.Text = "Email";
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDeviceName.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.txtDeviceName.Location = new System.Drawing.Point(96, 69);
            this.txtDeviceName.Margin = new System.Windows.Forms.Padding(2);
            this.txtDeviceName.Multiline = true;
            this.txtDeviceName.Name = "txtDeviceName";
            this.txtDeviceName.Size = new System.Drawing.Size(260, 32);
            this.txtDeviceName.TabIndex = 11;
            // 
            // txtDeviceEmail
            // 
            this.txtDeviceEmail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDeviceEmail.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.txtDeviceEmail.Location = new System.Drawing.Point(96, 115);
            this.txtDeviceEmail.Margin = new System.Windows.Forms.Padding(2);
            this.txtDeviceEmail.Multiline = true;
            this.txtDeviceEmail.Name = "txtDeviceEmail";
            this.txtDeviceEmail.Size = new System.Drawing.Size(260, 32);
            this.txtDeviceEmail.TabIndex = 12;
            // 
            // txtDevicePhone
            // 
            this.txtDevicePhone.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDevicePhone.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.txtDevicePhone.Location = new System.Drawing.Point(96, 160);
            this.txtDevicePhone.Margin = new System.Windows.Forms.Padding(2);
            this.txtDevicePhone.Multiline = true;
            this.txtDevicePhone.Name = "txtDevicePhone";
            this.txtDevicePhone.Size = new System.Drawing.Size(260, 32);
            this.txtDevicePhone.TabIndex = 14;
            this.txtDevicePhone.TextChanged += new System.EventHandler(this.txtDevicePhone_TextChanged);
            // 
            // lblWarningFiled
            // 
            this.lblWarningFiled.AutoSize = true;
            this.lblWarningFiled.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.lblWarningFiled.Location = new System.Drawing.Point(14, 221);
            this.lblWarningFiled.Name = "lblWarningFiled";
            this.lblWarningFiled.Size = new System.Drawing.Size(136, 17);
            this.lblWarningFiled.TabIndex = 15;
            this.lblWarningFiled.Text = "Fill out all data fields";
            this.lblWarningFiled.Visible = false;
            // 
            // frmCustomerContactInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(396, 268);
            this.Controls.Add(this.lblWarningFiled);
            this.Controls.Add(this.txtDevicePhone);
            this.Controls.Add(this.txtDeviceEmail);
            this.Controls.Add(this.txtDeviceName);
            this.Controls.Add(this.lblDeviceEmail);
            this.Controls.Add(this.lblDevicePhone);
            this.Controls.Add(this.lblDeviceName);
            this.Controls.Add(this.lblConfirmContact);
            this.Controls.Add(this.btnSaveContactInfo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCustomerContactInfo";
            this.Padding = new System.Windows.Forms.Padding(17, 60, 17, 17);
            this.Resizable = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Style = MetroFramework.MetroColorStyle.Default;
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmCustomerContactInfo_Load);
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
      
        #endregion
        #endregion
    }
}
