/*
 * Shows a branded tray icon and a service request form where the user sends a message along with
 * their contact details. The constructor builds the controls, creates the tray icon and its
 * context menu, applies shop branding and fills the contact fields from the device. The form
 * appears through show_request, which runs when the user left-clicks the tray icon or chooses its
 * first menu item. All text comes from the WinFormStrings resources in the language that
 * StaticResolver.UserRequestService returns. That service also supplies the remote application
 * menu entries, sends the message and stores the contacts.
 */
using CSharpFunctionalExtensions;
using Jalmetec.App;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;
using MetroFramework.Forms;
using ZenveVia.Common.Tools;
using Serilog;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Icon = System.Drawing.Icon;

namespace Jalmetec
{
    public class frmRequestService : MetroForm
    {
        /// <summary>
        /// Default captions for the tray menu. loadContextMenuText replaces both with resource
        /// strings, and the tray tooltip appends requestIcon to the shop name.
        /// </summary>
        public string aboutIcon = "About";
        public string requestIcon = "Request Service";
        private ContextMenu contextMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private IContainer mnuComponents;

        private MetroLabel lblTriggerMsg;
        private MetroButton btnRequestCall;
        private MetroLabel lblCustomerPhone;
        private MetroLabel lblCustomerName;
        private MetroLabel lblCustomerEmail;
        private MetroTextBox txtClientName;
        private MetroTextBox txtClientNumber;
        private MetroTextBox txtClientEmail;
        private NotifyIcon notifyIcon1;
        private MetroLabel metroLabel7;
        private MetroLabel lblContactLabel;
        private Label label1;
        private Label label2;
        private Label lblShopContact;
        private Label lblShopName;
        private Label lblAddress;
        private Label lblEmail;
        private Label lblPhone;
        private Label lblHours;
        private Label lblShopHours;
        private MetroTextBox txtMessage;

        /// <summary>
        /// The trigger that caused the form to open, parsed from the constructor string and sent
        /// along with the message.
        /// </summary>
        private int trigger_id;
        private string company_name;
        private string install_date;
        private PictureBox picLogo;
        private MetroStyleManager metroStyleManager1;
        /// <summary>
        /// When false, the close button only hides the form; see frmRequest_FormClosing.
        /// </summary>
        private bool form_closable;

        //localization
        private string default_message;
        private string msgboxEmpty;
        private string msgboxRequestSent;
        private string msgboxInternet;

        private IContainer components;

        /// <summary>
        /// shop and device are fixed at construction. update_form reads shop for branding and
        /// device for the install date passed to the About dialog.
        /// </summary>
        private readonly Shop shop;
        private readonly Device device;

        /// <summary>
        /// msg fills the trigger label. trigger_id goes through Convert.ToInt32, so null gives 0
        /// and "12" gives 12. A non-numeric string throws; the first catch logs it, and the tray
        /// icon setup and update_form are skipped for this instance. The contact prefill has its
        /// own try block, so it still runs after such a failure.
        /// </summary>
        public frmRequestService(Shop shop, Device device, string msg = "", string trigger_id = null, bool closable = true)
        {
            this.shop = shop;
            this.device = device;

            try
            {
                InitializeComponent();
                lblTriggerMsg.Text = msg;
                StyleManager = metroStyleManager1;

                this.trigger_id = Convert.ToInt32(trigger_id);
                form_closable = closable;

                InitializeNotifyIcon();

                update_form();
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Jalmetec - Request Form Creation Error");
            }

            try
            {
                txtClientName.Text = device.CustomerName;
                txtClientEmail.Text = device.CustomerEmail;
                txtClientNumber.Text = device.CustomerPhoneNumber;
            }
            catch (Exception e)
            {
                Log.Error(e, "Request Form Branding Error");
            }

            // Tap assigns the form icon only when GetIcon yields one; otherwise the icon from the
            // designer resources stays.
            BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources)
                .Tap(icon => Icon = icon); // fallback for any failure cases
        }

        /// <summary>
        /// Update form with device specific ( branding ) data 
        /// </summary>
        public void update_form()
        {
            try
            {
                // The context menu is rebuilt first, so calling update_form again leaves the two
                // fixed items plus the current remote applications instead of piling up items.
                load_context_menus();
                // BrandingColor is an integer cast directly to MetroColorStyle; frmRequest_Load
                // repeats the same cast.
                metroStyleManager1.Style = (MetroColorStyle)shop.BrandingColor;
                Text = shop.Name;
                company_name = shop.Name;
                install_date = device.InstallDate;

                // The shop block labels are hidden only when the name and all four address parts
                // are exactly empty. frmRequest_Shown uses the same test to shorten the window.
                if (shop.Name == "" && shop.CityAddress == "" && shop.StreetAddress == "" && shop.ZipAddress == "" && shop.StateAddress == "")
                {
                    lblShopName.Visible = false;
                    lblAddress.Visible = false;
                    lblShopContact.Visible = false;
                }
                if (shop.OperatingHours == "")
                {
                    lblHours.Visible = false;
                    lblShopHours.Visible = false;
                }

                lblShopName.Text = shop.Name;
                lblAddress.Text = shop.FullAddress;
                lblEmail.Text = shop.ContactEmail;
                lblPhone.Text = shop.PhoneNumber;
                lblHours.Text = shop.OperatingHours;
                // The tooltip becomes the shop name, a space, then the request caption, for
                // example "<shop> Request Service" with the English default.
                notifyIcon1.Text = lblShopName.Text + " " + requestIcon;
                trigger_id = Convert.ToInt32(trigger_id);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Jalmetec - Request Form Update Error");
            }
        }

        private void load_context_menus()
        {
            try
            {
                // Remote items take indices starting at 2, so they follow the Request and About
                // items. index grows only when an item is added: titles "A", "", "B" give A index
                // 2 and B index 3, and the empty title is dropped.
                int index = 2;

                // Clearing first stops repeated calls from stacking items. New MenuItem objects
                // replace the ones InitializeNotifyIcon made, and the fixed items are rebuilt with
                // fresh click handlers.
                contextMenu1.MenuItems.Clear();

                menuItem1 = new MenuItem();
                menuItem2 = new MenuItem();
                contextMenu1.MenuItems.Add(menuItem1);
                contextMenu1.MenuItems.Add(menuItem2);
                // Loads the localized captions before they are assigned to the two fixed items
                // below.
                loadContextMenuText();
                this.menuItem1.Index = 0;
                this.menuItem1.Text = this.requestIcon;
                this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

                this.menuItem2.Index = 1;
                this.menuItem2.Text = this.aboutIcon;
                this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

                foreach (var remoteApplication in StaticResolver.UserRequestService.RemoteApplications)
                {
                    Log.Debug("Adding context menu item: " + remoteApplication.Title);
                    var remoteItem = new MenuItem();
                    remoteItem.Index = index;
                    remoteItem.Text = remoteApplication.Title;
                    remoteItem.Click += new EventHandler(this.menuItemRMM_Click);
                    remoteItem.Visible = true;
                    if (remoteApplication.Title != "")
                    {
                        contextMenu1.MenuItems.Add(remoteItem);
                        index++;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including one from RemoteApplications, is logged at debug level and
                // keeps the items added before it.
                Log.Debug("Error loading context menu: " + exception.Message);
            }
        }

        /// <summary>
        /// Add title label for notifyIcon dynamically.
        /// Add icon for notifyIcon. 
        /// </summary>
        public void InitializeNotifyIcon()
        {
            // Builds a separate menu and tray icon owned by mnuComponents, which Dispose releases.
            mnuComponents = new Container();
            contextMenu1 = new ContextMenu();
            menuItem1 = new MenuItem();
            menuItem2 = new MenuItem();
            contextMenu1.MenuItems.Add(menuItem1);
            contextMenu1.MenuItems.Add(menuItem2);
            // notifyIcon1 still refers to the designer's instance here, so the tooltip set inside
            // loadContextMenuText lands on that object. The tray icon created below gets its own
            // text.
            loadContextMenuText();
            this.menuItem1.Index = 0;
            this.menuItem1.Text = this.requestIcon;
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

            this.menuItem2.Index = 1;
            this.menuItem2.Text = this.aboutIcon;
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            try
            {
                notifyIcon1 = new NotifyIcon(mnuComponents);

                BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources)
                    .Tap(icon => notifyIcon1.Icon = icon);
                notifyIcon1.ContextMenu = contextMenu1;
                // On the constructor path company_name is still null, so the text starts with a
                // space. update_form then rewrites the tooltip with the shop name.
                notifyIcon1.Text = company_name + " " + requestIcon;
                notifyIcon1.Visible = true;
                // A left click opens the form; a right click shows contextMenu1 through the
                // ContextMenu property.
                notifyIcon1.MouseClick += new MouseEventHandler(this.NotifyIcon1_MouseClick);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Jalmetec - Request Form System Tray Error");
            }
        }

        /// <summary>
        /// Clears the trigger text. When the text is empty, frmRequest_Shown hides the exclamation
        /// mark label.
        /// </summary>
        public void emptyMsg()
        {
            lblTriggerMsg.Text = ""; // ERROR MESSAGE ON PC.
        }

        private void NotifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            // Only the left button opens the form; other buttons are left to the tray context
            // menu.
            if (e.Button == MouseButtons.Left)
            {
                show_request();
            }

        }

        private void show_request()
        {
            try
            {
                // load logo
                string logo_path = PathUtils.ToProgramDataPath(@"\Images\logo.png");
                // A logo in the program data Images folder overrides the built-in picture. The old
                // image is disposed only after the swap, so the picture box never holds a disposed
                // image.
                if (File.Exists(logo_path))
                {
                    var previousLogo = picLogo.Image;
                    picLogo.Image = ImageUtils.LoadImage(logo_path);
                    previousLogo?.Dispose();
                }

                // Opening from the tray clears any trigger message and hides the "!" label, since
                // no trigger applies.
                lblTriggerMsg.Text = "";
                label1.Visible = false;
                Show();
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Jalmetec - Request Form NotifyIcon Error");
            }
        }


        private void menuItemRMM_Click(object Sender, EventArgs e)
        {
            try
            {
                // Hides the form and launches the remote application whose title matches the
                // clicked item's text. That text must therefore stay equal to the Title from
                // RemoteApplications.
                Hide();
                string title = ((MenuItem)Sender).Text;    //Sender is the object caller.  Cast to a Control to get the Text 
                StaticResolver.UserRequestService.RunRemoteApplication(title);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Jalmetec - Request Form MenuItem RMM Error");
            }
        }
        private void menuItem1_Click(object sender, EventArgs e)
        {
            show_request();
        }
        private void menuItem2_Click(object sender, EventArgs e)
        {
            // The About dialog is never opened when the product name is Brinefen.
            if (ProductNameProvider.Instanse.Name == "Brinefen")
            {
                Log.Warning("Reject opening frmAbout dialog in Brinefen.");
                return;
            }

            // The About dialog opens modally and the using block disposes it once closed. It
            // receives the shop name and install date that update_form stored.
            Hide();
            using (frmAbout about = new frmAbout(company_name, install_date))
            {
                about.ShowDialog();
            }
        }

        /// <summary>
        /// Runs before the form is first displayed. It sets the style, applies the language, puts
        /// default_message in the message box as a placeholder and loads the logo.
        /// </summary>
        private void frmRequest_Load(object sender, EventArgs e)
        {
            try
            {
                metroStyleManager1.Style = (MetroColorStyle)shop.BrandingColor;
                // loadLanguage must run before the length check and the placeholder, because it
                // sets both the button text and default_message.
                loadLanguage();
                // Captions longer than 20 characters switch the button to the small font. A
                // 25-character translation gets Small; a 20-character one keeps Tall.
                if (btnRequestCall.Text.Count() > 20)
                {
                    btnRequestCall.FontSize = MetroButtonSize.Small;
                }
                txtMessage.Text = default_message;

                // load logo
                string logo_path = PathUtils.ToProgramDataPath(@"\Images\logo.png");
                if (File.Exists(logo_path))
                {
                    picLogo.Image = ImageUtils.LoadImage(logo_path);
                }

                // focus sucks
                txtMessage.Focus();
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Jalmetec - Request Form Load Error");
            }
            Refresh();
        }

        private void frmRequest_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When the form is not closable, the close is cancelled and the form hidden, so it and
            // the tray icon stay alive for the next show_request.
            if (!form_closable)
            {
                this.Hide();
                e.Cancel = true;
                return;
            }
            // A form that really closes hides its tray icon so it does not remain in the
            // notification area.
            notifyIcon1.Visible = false;
        }

        /// <summary>
        /// These empty handlers are subscribed in InitializeComponent. Deleting one also requires
        /// deleting its subscription there.
        /// </summary>
        private void metroLabel4_Click(object sender, EventArgs e)
        {

        }

        private void metroLabel2_Click(object sender, EventArgs e)
        {

        }

        private void lblHours_Click(object sender, EventArgs e)
        {

        }

        private void btnRequestCall_Click(object sender, EventArgs e)
        {
            // The checks run in order: network availability, then all three contact fields
            // non-empty, then sending. Each failure shows a message box and leaves the form open.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                MetroMessageBox.Show(this, msgboxInternet, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (txtClientEmail.Text == "" || txtClientName.Text == "" || txtClientNumber.Text == "") // idk if client phone or not but lets be safe heh
            {
                MetroMessageBox.Show(this, msgboxEmpty, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // The message goes with the trigger id the form was opened for (0 when opened by hand),
            // then the contact fields are saved on the device.
            if (!StaticResolver.UserRequestService.SendMessage(txtMessage.Text, trigger_id, out _))
            {
                MetroMessageBox.Show(this, msgboxInternet, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Contacts are stored only after SendMessage succeeds. Close then passes through
            // frmRequest_FormClosing, which hides the form instead when it is not closable.
            StaticResolver.UserRequestService.UpdateCustomerContacts(txtClientName.Text, txtClientEmail.Text, txtClientNumber.Text);
            MetroMessageBox.Show(this, msgboxRequestSent, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
        }

        private void txtClientEmail_Click(object sender, EventArgs e)
        {

        }

        private void metroLabel6_Click(object sender, EventArgs e)
        {

        }

        private void metroLabel1_Click(object sender, EventArgs e)
        {

        }

        private void txtClientNumber_Click(object sender, EventArgs e)
        {

        }

        private void metroLabel5_Click(object sender, EventArgs e)
        {

        }

        private void txtClientName_Click(object sender, EventArgs e)
        {

        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {

        }

        private void frmRequest_FormClosed(object sender, FormClosedEventArgs e)
        {

        }

        private void lblTriggerMsg_Click(object sender, EventArgs e)
        {

        }

        private void label5_Click(object sender, EventArgs e)
        {

        }

        private void lblHours_Click_1(object sender, EventArgs e)
        {

        }

        private void txtMessage_Click(object sender, EventArgs e)
        {
            // Clears the placeholder only when the text still equals default_message exactly, so a
            // typed message is kept.
            if (txtMessage.Text == default_message)
            {
                txtMessage.Text = "";
            }
        }


        // Adjusting the form when no shop infomation is present
        private void frmRequest_Shown(object sender, EventArgs e)
        {
            try
            {
                if (lblTriggerMsg.Text == "")
                {
                    label1.Visible = false;
                }

                if (shop.Name == "" && shop.StreetAddress == "" && shop.CityAddress == "" && shop.ZipAddress == "" && shop.StateAddress == "")
                {
                    // A size of 549x566 cuts the window just below the separator line at y 565.
                    // This hides the grey shop panel, which starts at y 568 in the 727-high client
                    // area.
                    Size = new Size(549, 566);

                }
            }
            catch (Exception)
            {
                //nothing
            }
        }

        private void label2_Click(object sender, EventArgs e)
        {

        }

        public void loadLanguage()
        {
            try
            {
                // The language is passed to CultureInfo as a culture name. An unknown name throws,
                // the outer catch logs it and the message box strings stay null.
                var language = StaticResolver.UserRequestService.GetLanguage();

                ResourceManager res_man = new ResourceManager("Jalmetec.App.WinFormStrings", typeof(frmRequestService).Assembly);

                //set current UI culture
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                // Setting CurrentUICulture before the GetString calls makes ResourceManager pick
                // the matching localized resources. Both cultures stay set on this thread
                // afterward.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);

                // load messages
                msgboxEmpty = res_man.GetString("msgboxEmpty");
                msgboxInternet = res_man.GetString("msgboxInternet");
                msgboxRequestSent = res_man.GetString("msgboxRequestSent");
                default_message = res_man.GetString("default_message");

                // Each direct child control whose Name is a key in WinFormStrings gets its text
                // replaced. GetString returns null for a missing key, so unmatched controls keep
                // their designer text.
                foreach (Control c in Controls) // this searches all controllers on window with their name
                {
                    try
                    {
                        string language_string = res_man.GetString(c.Name); //find resource that has the fieldname from the forms elements & if so set it to the language string
                        if (language_string != null)
                        {
                            c.Text = language_string;
                        }
                    }
                    catch (Exception)//exception would be thrown if fieldName was not found in ResourceManager
                    {
                    }
                }
                menuItem2.Text = res_man.GetString("iconAbout"); //Doesnet change language after the fact, will require a "CHANGE LANGUAGE" support call.
                menuItem1.Text = res_man.GetString("btnRequest"); //Doesnet change language after the fact, will require a "CHANGE LANGUAGE" support call.

            }
            catch (Exception exception)
            {
                Log.Error(exception, "Jalmetec - Request Form Language Load Error");
            }
        }

        public void loadContextMenuText()
        {
            // GetLanguage and the tooltip assignment at the end sit outside the try, so exceptions
            // from them reach the caller.
            var language = StaticResolver.UserRequestService.GetLanguage();

            try
            {
                ResourceManager res_man = new ResourceManager("Jalmetec.App.WinFormStrings", typeof(frmRequestService).Assembly);

                //set current UI culture
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                // These fields feed the fixed menu item captions and the tray tooltip.
                this.aboutIcon = res_man.GetString("iconAbout");
                this.requestIcon = res_man.GetString("btnRequest");
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Jalmetec - Request Form ContextMenu Language Error");
            }
            this.notifyIcon1.Text = this.lblShopName.Text + " " + requestIcon;
        }

        protected override void Dispose(bool disposing)
        {
            // mnuComponents is released only inside this check, and InitializeComponent creates
            // components in its first statement.
            if (disposing && (components != null))
            {
                components.Dispose();
                // The tray icon built in InitializeNotifyIcon belongs to this container.
                mnuComponents?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Each control's Name is the key loadLanguage looks up, so renaming a
        /// control changes which resource string it receives. The notifyIcon1 created here is
        /// replaced in InitializeNotifyIcon.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRequestService));
            this.lblTriggerMsg = new MetroFramework.Controls.MetroLabel();
            this.btnRequestCall = new MetroFramework.Controls.MetroButton();
            this.lblCustomerPhone = new MetroFramework.Controls.MetroLabel();
            this.lblCustomerName = new MetroFramework.Controls.MetroLabel();
            this.lblCustomerEmail = new MetroFramework.Controls.MetroLabel();
            this.txtClientName = new MetroFramework.Controls.MetroTextBox();
            this.txtClientNumber = new MetroFramework.Controls.MetroTextBox();
            this.txtClientEmail = new MetroFramework.Controls.MetroTextBox();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.metroLabel7 = new MetroFramework.Controls.MetroLabel();
            this.lblContactLabel = new MetroFramework.Controls.MetroLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblShopContact = new System.Windows.Forms.Label();
            this.lblShopName = new System.Windows.Forms.Label();
            this.lblAddress = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.Label();
            this.lblPhone = new System.Windows.Forms.Label();
            this.lblHours = new System.Windows.Forms.Label();
            this.lblShopHours = new System.Windows.Forms.Label();
            this.txtMessage = new MetroFramework.Controls.MetroTextBox();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.metroStyleManager1 = new MetroFramework.Components.MetroStyleManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTriggerMsg
            // 
            this.lblTriggerMsg.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.lblTriggerMsg.Location = new System.Drawing.Point(57, 138);
            this.lblTriggerMsg.Name = "lblTriggerMsg";
            this.lblTriggerMsg.Size = new System.Drawing.Size(466, 57);
            this.lblTriggerMsg.Style = MetroFramework.MetroColorStyle.Blue;
            this.lblTriggerMsg.TabIndex = 3;
            this.lblTriggerMsg.Text = "An Error was detected.";
            this.lblTriggerMsg.WrapToLine = true;
            this.lblTriggerMsg.Click += new System.EventHandler(this.lblTriggerMsg_Click);
            // 
            // btnRequestCall
            // 
            this.btnRequestCall.AutoSize = true;
            this.btnRequestCall.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnRequestCall.FontSize = MetroFramework.MetroButtonSize.Tall;
            this.btnRequestCall.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRequestCall.Highlight = true;
            this.btnRequestCall.Location = new System.Drawing.Point(287, 501);
            this.btnRequestCall.MaximumSize = new System.Drawing.Size(250, 46);
            this.btnRequestCall.MinimumSize = new System.Drawing.Size(194, 46);
            this.btnRequestCall.Name = "btnRequestCall";
            this.btnRequestCall.Size = new System.Drawing.Size(194, 46);
            this.btnRequestCall.TabIndex = 16;
            this.btnRequestCall.TabStop = false;
            this.btnRequestCall.Text = "Request a Call";
            this.btnRequestCall.Theme = MetroFramework.MetroThemeStyle.Light;
            this.btnRequestCall.UseSelectable = true;
            this.btnRequestCall.Click += new System.EventHandler(this.btnRequestCall_Click);
            // 
            // lblCustomerPhone
            // 
            this.lblCustomerPhone.AutoSize = true;
            this.lblCustomerPhone.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            this.lblCustomerPhone.Location = new System.Drawing.Point(72, 314);
            this.lblCustomerPhone.Name = "lblCustomerPhone";
            this.lblCustomerPhone.Size = new System.Drawing.Size(48, 19);
            this.lblCustomerPhone.TabIndex = 17;
            this.lblCustomerPhone.Text = "Phone";
            this.lblCustomerPhone.Click += new System.EventHandler(this.metroLabel1_Click);
            // 
            // lblCustomerName
            // 
            this.lblCustomerName.AutoSize = true;
            this.lblCustomerName.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            this.lblCustomerName.Location = new System.Drawing.Point(72, 270);
            this.lblCustomerName.Name = "lblCustomerName";
            this.lblCustomerName.Size = new System.Drawing.Size(48, 19);
            this.lblCustomerName.TabIndex = 18;
            this.lblCustomerName.Text = "Name:";
            this.lblCustomerName.Click += new System.EventHandler(this.metroLabel5_Click);
            // 
            // lblCustomerEmail
            // 
            this.lblCustomerEmail.AutoSize = true;
            this.lblCustomerEmail.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            this.lblCustomerEmail.Location = new System.Drawing.Point(72, 359);
            this.lblCustomerEmail.Name = "lblCustomerEmail";
            this.lblCustomerEmail.Size = new System.Drawing.Size(44, 19);
            this.lblCustomerEmail.TabIndex = 19;
            this.lblCustomerEmail.Text = "Email:";
            this.lblCustomerEmail.Click += new System.EventHandler(this.metroLabel6_Click);
            // 
            // txtClientName
            // 
            this.txtClientName.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.txtClientName.Lines = new string[0];
            this.txtClientName.Location = new System.Drawing.Point(248, 270);
            this.txtClientName.MaxLength = 32767;
            this.txtClientName.Name = "txtClientName";
            this.txtClientName.PasswordChar = '\0';
            this.txtClientName.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtClientName.SelectedText = "";
            this.txtClientName.Size = new System.Drawing.Size(233, 30);
            this.txtClientName.TabIndex = 20;
            this.txtClientName.UseSelectable = true;
            this.txtClientName.Click += new System.EventHandler(this.txtClientName_Click);
            // 
            // txtClientNumber
            // 
            this.txtClientNumber.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.txtClientNumber.Lines = new string[0];
            this.txtClientNumber.Location = new System.Drawing.Point(248, 314);
            this.txtClientNumber.MaxLength = 32767;
            this.txtClientNumber.Name = "txtClientNumber";
            this.txtClientNumber.PasswordChar = '\0';
            this.txtClientNumber.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtClientNumber.SelectedText = "";
            this.txtClientNumber.Size = new System.Drawing.Size(233, 30);
            this.txtClientNumber.TabIndex = 21;
            this.txtClientNumber.UseSelectable = true;
            this.txtClientNumber.Click += new System.EventHandler(this.txtClientNumber_Click);
            // 
            // txtClientEmail
            // 
            this.txtClientEmail.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.txtClientEmail.Lines = new string[0];
            this.txtClientEmail.Location = new System.Drawing.Point(248, 359);
            this.txtClientEmail.MaxLength = 32767;
            this.txtClientEmail.Name = "txtClientEmail";
            this.txtClientEmail.PasswordChar = '\0';
            this.txtClientEmail.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtClientEmail.SelectedText = "";
            this.txtClientEmail.Size = new System.Drawing.Size(233, 30);
            this.txtClientEmail.TabIndex = 22;
            this.txtClientEmail.UseSelectable = true;
            this.txtClientEmail.Click += new System.EventHandler(this.txtClientEmail_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // metroLabel7
            // 
            this.metroLabel7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.metroLabel7.Location = new System.Drawing.Point(0, 565);
            this.metroLabel7.Name = "metroLabel7";
            this.metroLabel7.Size = new System.Drawing.Size(552, 2);
            this.metroLabel7.Style = MetroFramework.MetroColorStyle.Blue;
            this.metroLabel7.TabIndex = 31;
            // 
            // lblContactLabel
            // 
            this.lblContactLabel.FontWeight = MetroFramework.MetroLabelWeight.Regular;
            this.lblContactLabel.Location = new System.Drawing.Point(23, 220);
            this.lblContactLabel.Name = "lblContactLabel";
            this.lblContactLabel.Size = new System.Drawing.Size(458, 36);
            this.lblContactLabel.Style = MetroFramework.MetroColorStyle.Blue;
            this.lblContactLabel.TabIndex = 32;
            this.lblContactLabel.WrapToLine = true;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 129);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 56);
            this.label1.TabIndex = 33;
            this.label1.Text = "!";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.label2.Location = new System.Drawing.Point(-2, 568);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(554, 158);
            this.label2.TabIndex = 34;
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // lblShopContact
            // 
            this.lblShopContact.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblShopContact.Location = new System.Drawing.Point(10, 586);
            this.lblShopContact.Name = "lblShopContact";
            this.lblShopContact.Size = new System.Drawing.Size(100, 23);
            this.lblShopContact.TabIndex = 42;
            this.lblShopContact.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblShopName
            // 
            this.lblShopName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblShopName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblShopName.Location = new System.Drawing.Point(116, 586);
            this.lblShopName.Name = "lblShopName";
            this.lblShopName.Size = new System.Drawing.Size(188, 18);
            this.lblShopName.TabIndex = 43;
            this.lblShopName.Text = "ZenveVia Repair Shop";
            // 
            // lblAddress
            // 
            this.lblAddress.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAddress.Location = new System.Drawing.Point(116, 605);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(188, 51);
            this.lblAddress.TabIndex = 44;
            this.lblAddress.Text = "100 Sample St,\r\nSpringfield\r\n00000, XX";
            // 
            // lblEmail
            // 
            this.lblEmail.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEmail.Location = new System.Drawing.Point(312, 605);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(230, 51);
            this.lblEmail.TabIndex = 45;
            this.lblEmail.Text = "support@helpdesk.example";
            this.lblEmail.Click += new System.EventHandler(this.label5_Click);
            // 
            // lblPhone
            // 
            this.lblPhone.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblPhone.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPhone.Location = new System.Drawing.Point(312, 582);
            this.lblPhone.Name = "lblPhone";
            this.lblPhone.Size = new System.Drawing.Size(209, 23);
            this.lblPhone.TabIndex = 46;
            this.lblPhone.Text = "(123) 456 7899";
            // 
            // lblHours
            // 
            this.lblHours.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblHours.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHours.Location = new System.Drawing.Point(121, 660);
            this.lblHours.Name = "lblHours";
            this.lblHours.Size = new System.Drawing.Size(411, 50);
            this.lblHours.TabIndex = 47;
            this.lblHours.Text = "9-5PM PST M-F. \r\nAfter hours please email support@helpdesk.example";
            this.lblHours.Click += new System.EventHandler(this.lblHours_Click_1);
            // 
            // lblShopHours
            // 
            this.lblShopHours.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.lblShopHours.Location = new System.Drawing.Point(10, 660);
            this.lblShopHours.Name = "lblShopHours";
            this.lblShopHours.Size = new System.Drawing.Size(100, 47);
            this.lblShopHours.TabIndex = 48;
            this.lblShopHours.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtMessage
            // 
            this.txtMessage.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.txtMessage.ForeColor = System.Drawing.Color.LightGray;
            this.txtMessage.Lines = new string[0];
            this.txtMessage.Location = new System.Drawing.Point(72, 413);
            this.txtMessage.MaxLength = 32767;
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.PasswordChar = '\0';
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMessage.SelectedText = "";
            this.txtMessage.Size = new System.Drawing.Size(409, 70);
            this.txtMessage.TabIndex = 49;
            this.txtMessage.UseSelectable = true;
            this.txtMessage.Click += new System.EventHandler(this.txtMessage_Click);
            // 
            // picLogo
            // 
            this.picLogo.Image = global::Jalmetec.App.Properties.Resources.jalmetec;
            this.picLogo.Location = new System.Drawing.Point(23, 26);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(500, 100);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogo.TabIndex = 1;
            this.picLogo.TabStop = false;
            // 
            // metroStyleManager1
            // 
            this.metroStyleManager1.Owner = this;
            // 
            // frmRequest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(549, 727);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.lblShopHours);
            this.Controls.Add(this.lblHours);
            this.Controls.Add(this.lblPhone);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.lblShopName);
            this.Controls.Add(this.lblShopContact);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblContactLabel);
            this.Controls.Add(this.metroLabel7);
            this.Controls.Add(this.txtClientEmail);
            this.Controls.Add(this.txtClientNumber);
            this.Controls.Add(this.txtClientName);
            this.Controls.Add(this.lblCustomerEmail);
            this.Controls.Add(this.lblCustomerName);
            this.Controls.Add(this.lblCustomerPhone);
            this.Controls.Add(this.btnRequestCall);
            this.Controls.Add(this.lblTriggerMsg);
            this.Controls.Add(this.picLogo);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmRequest";
            this.Resizable = false;
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.None;
            this.Style = MetroFramework.MetroColorStyle.Blue;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmRequest_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmRequest_FormClosed);
            this.Load += new System.EventHandler(this.frmRequest_Load);
            this.Shown += new System.EventHandler(this.frmRequest_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
