/*
 * Shows a service request form that pre-fills contact details, checks the input and builds the
 * text of a request from it. The constructor styles the form and fills the contact boxes, first
 * from the asset's assigned contact and otherwise from the device's customer fields. It records
 * which source was used, so the validation rules and the phone label depend on it. It also
 * captures the screen into a randomly named temp PNG. Submit runs every check, then joins the
 * description and contact blocks into one text. Dispose passes the screenshot path to a TempFile
 * and disposes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CSharpFunctionalExtensions;
using Jalmetec.App.Properties;
using Jalmetec.App.Utils;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using MetroFramework.Components;

namespace Jalmetec.App
{
    public class FrmBrinefenRequest : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Each check returns a Result, and a failure's Error becomes one paragraph of the message
        /// box; the list order sets the message order.
        /// </summary>
        private readonly IUserRequestService _userRequestService;
        private readonly IFilesService _filesService;
        private readonly IEnumerable<Func<Result>> _validations;
        /// <summary>
        /// Fixed once per form, and shared by the capture, the submit handler and Dispose.
        /// </summary>
        private readonly string _screenshotPath;
        
        /// <summary>
        /// The contact values as first filled in, kept as the baseline that
        /// GetContactInfoDescription compares the edited boxes against.
        /// </summary>
        private string _prepopulatedName;
        private string _prepopulatedEmail;
        private string _prepopulatedPhone;

        public FrmBrinefenRequest(IUserRequestService userRequestService, IFilesService filesService)
        {
            _userRequestService = userRequestService;
            _filesService = filesService;
            
            InitializeComponent();
            
            // Tap runs only on success, so if no style is found the form and buttons keep the
            // designer's style.
            MetroStyleProvider.GetStyle(userRequestService)
                .Tap(style =>
                {
                    // Base color
                    metroStyleManager.Style = style;
                    submitButton.Style = style;
                    cancelButton.Style = style;
                });
            
            StyleManager = metroStyleManager;
            
            // When no logo loads, the image set in InitializeComponent stays in place.
            if (LogoLoader.TryGetLogo(out var logo))
            {
                logoPic.Image = logo;
            }

            // The form icon is replaced only when GetIcon returns a success.
            BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources).Tap(icon => Icon = icon);

            // When the assigned contact is missing or all blank, the failure branch tries the
            // device customer fields instead; at most one of the two calls FillExistingInfo.
            GetBrinefenAssignedToAssetContactInfo()
                .Tap(brinefenContact =>
                {
                    // This must be set before FillExistingInfo, which reads the flag to decide
                    // whether to mark the phone label.
                    _hasBrinefenAssignedContact = true;
                    FillExistingInfo((brinefenContact.Name, brinefenContact.Email, brinefenContact.Phone));
                })
                .TapError(_ =>
                {
                    GetJalmetecContactInfo()
                        .Tap(contactInfoTuple => { FillExistingInfo(contactInfoTuple); });
                });

            // Example: with an assigned contact and the phone cleared, the first check passes, but
            // with customer fields the same input fails with "All contact info should be filled".
            _validations = new List<Func<Result>>
            {
                () =>
                {
                    if (_hasBrinefenAssignedContact == true)
                    {
                        // This fails when name or email is blank; the phone may stay empty.
                        if (string.IsNullOrWhiteSpace(nameTextBox.Text) ||
                            string.IsNullOrWhiteSpace(emailTextBox.Text))
                        {
                            return Result.Failure("At least name and email should be filled");
                        }
                    }
                    else
                    {
                        // This fails when any of the three is blank.
                        if (string.IsNullOrWhiteSpace(nameTextBox.Text) ||
                            string.IsNullOrWhiteSpace(emailTextBox.Text) ||
                            string.IsNullOrWhiteSpace(phoneTextBox.Text))
                        {
                            return Result.Failure("All contact info should be filled");
                        }
                    }
                    
                    return Result.Success();
                },
                () => string.IsNullOrWhiteSpace(subjectTextBox.Text) ? Result.Failure("Subject should not be empty") : Result.Success(),
                () => string.IsNullOrWhiteSpace(descriptionTextBox.Text) ? Result.Failure("Description should not be empty") : Result.Success()
            };
            
            // Example result: the system temp folder plus a random name such as "abcd1234.xyz"
            // with ".png" appended.
            _screenshotPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");

            // This runs in the constructor, so the image is taken before this form can be shown on
            // screen.
            ScreenCapture.TakeSnapshot(_screenshotPath);
        }

        /// <summary>
        /// Set only to true, in the assigned-contact branch, and otherwise left null; all checks
        /// use == true or != true, so null acts as false.
        /// </summary>
        private bool? _hasBrinefenAssignedContact = null;

        /// <summary>
        /// Writes each value into its text box and into the matching baseline field, so an
        /// untouched form compares as unchanged on submit.
        /// </summary>
        private void FillExistingInfo((string name, string email, string phone) contactInfoTuple)
        {
            var (name, email, phone) = contactInfoTuple;
            nameTextBox.Text = name;
            _prepopulatedName = name;
            emailTextBox.Text = email;
            _prepopulatedEmail = email;
            phoneTextBox.Text = phone;
            _prepopulatedPhone = phone;
            
            // Only contacts taken from the device customer fields get the phone label marked, as
            // they need all three fields; the designer marks name and email already.
            if (_hasBrinefenAssignedContact != true)
            {
                // Called at most once per form, so the label gains a single star.
                phoneLabel.Text += " *";
            }
        }

        /// <summary>
        /// Result.Try turns the thrown exception, or any exception while reading the device, into a
        /// failure. Because &amp;&amp; binds tighter than ||, one non-blank field of the three is
        /// enough to count as an assigned contact.
        /// </summary>
        private Result<BrinefenContact> GetBrinefenAssignedToAssetContactInfo()
        {
            return Result.Try(() =>
            {
                var contact = _userRequestService.Device.BrinefenOptionStorage.Contact;
                
                if (contact == null || string.IsNullOrWhiteSpace(contact.Name) && string.IsNullOrWhiteSpace(contact.Email) && string.IsNullOrWhiteSpace(contact.Phone))
                {
                    throw new Exception("Contact is null or all contact info is empty");
                }

                return contact;
            });
        }

        /// <summary>
        /// Any exception while reading the device fields becomes a failure, and then no box is
        /// pre-filled.
        /// </summary>
        private Result<(string name, string email, string phone)> GetJalmetecContactInfo()
        {
            // This method only gets called if there is not a brinefen assigned contact
            return Result.Try(() =>
            {
                var contactName = _userRequestService.Device.CustomerName;
                var contactEmail = _userRequestService.Device.CustomerEmail;
                var contactPhone = _userRequestService.Device.CustomerPhoneNumber;

                return (contactName, contactEmail, contactPhone);
            });
        }

        private void submitButton_Click(object sender, EventArgs e)
        {
            // ToList forces every check to run, so the user sees all problems at once instead of
            // only the first.
            var validationResults = _validations.Select(validate => validate()).Where(result => result.IsFailure).ToList();

            if (validationResults.Any())
            {
                MessageBox.Show(
                    $"Errors:\n\n{string.Join("\n\n", validationResults.Select(result => result.Error))}",
                    "Please fill out the form correctly",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                return;
            }
            
            // The using block disposes the TempFile when the block ends, also if building the text
            // throws.
            using (var tempFile = new TempFile(_filesService, _screenshotPath))
            {
                // At this point the form is valid and we can submit
                submitButton.Enabled = false;
                submitButton.Text = "Sending...";
                
                // ToList is needed because the iterator has no Insert.
                var contactInfoDescriptionList = GetContactInfoDescription().ToList();
                
                // The description always comes first, ahead of one or two contact blocks.
                contactInfoDescriptionList.Insert(0, $"Description:\n{descriptionTextBox.Text}");
                
                // Example: unchanged contact gives "Description:\n…", the separator, then "Contact
                // info:\n…"; edited contact gives three blocks, with old then new.
                var description = string.Join("\n\n===========================\n\n", contactInfoDescriptionList);

                // Restores the button after the text is built.
                submitButton.Enabled = true;
                submitButton.Text = "Submit";
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Close the form
            Close();
        }

        /// <summary>
        /// Lazily yields one block when all three boxes equal their baselines by exact string
        /// comparison, else two. For example, pre-filled phone "555" cleared by the user yields an
        /// old block with "Phone: 555" and a new block with an empty phone.
        /// </summary>
        private IEnumerable<string> GetContactInfoDescription()
        {
            if (nameTextBox.Text != _prepopulatedName ||
                emailTextBox.Text != _prepopulatedEmail ||
                phoneTextBox.Text != _prepopulatedPhone)
            {
                yield return
                    $"Old contact info:\nName: {_prepopulatedName}\nEmail: {_prepopulatedEmail}\nPhone: {_prepopulatedPhone}";

                yield return
                    $"New contact info:\nName: {nameTextBox.Text}\nEmail: {emailTextBox.Text}\nPhone: {phoneTextBox.Text}";
            }
            else
            {
                yield return
                    $"Contact info:\nName: {nameTextBox.Text}\nEmail: {emailTextBox.Text}\nPhone: {phoneTextBox.Text}";
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent always creates components, so after construction this branch
            // runs on every explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
                // The screenshot goes with the form, also when it closes without a submit.
                new TempFile(_filesService, _screenshotPath).Dispose();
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
            this.metroStyleManager = new MetroFramework.Components.MetroStyleManager(this.components);
            this.nameLabel = new MetroFramework.Controls.MetroLabel();
            this.nameTextBox = new MetroFramework.Controls.MetroTextBox();
            this.phoneLabel = new MetroFramework.Controls.MetroLabel();
            this.phoneTextBox = new MetroFramework.Controls.MetroTextBox();
            this.submitButton = new MetroFramework.Controls.MetroButton();
            this.logoPic = new System.Windows.Forms.PictureBox();
            this.emailTextBox = new MetroFramework.Controls.MetroTextBox();
            this.emailLabel = new MetroFramework.Controls.MetroLabel();
            this.descriptionTextBox = new MetroFramework.Controls.MetroTextBox();
            this.descriptionLabel = new MetroFramework.Controls.MetroLabel();
            this.screenshotCheckbox = new MetroFramework.Controls.MetroCheckBox();
            this.requestServiceLabel = new MetroFramework.Controls.MetroLabel();
            this.proviceContactInfoLabel = new MetroFramework.Controls.MetroLabel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.contactInfoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.issueTypeComboBox = new MetroFramework.Controls.MetroComboBox();
            this.issueTypeLabel = new MetroFramework.Controls.MetroLabel();
            this.subjectLabel = new MetroFramework.Controls.MetroLabel();
            this.subjectTextBox = new MetroFramework.Controls.MetroTextBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.cancelButton = new MetroFramework.Controls.MetroButton();
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.logoPic)).BeginInit();
            this.flowLayoutPanel2.SuspendLayout();
            this.contactInfoTableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // metroStyleManager
            // 
            this.metroStyleManager.Owner = null;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.nameLabel.Location = new System.Drawing.Point(3, 5);
            this.nameLabel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(62, 20);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Name *";
            // 
            // nameTextBox
            // 
            this.nameTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.nameTextBox.Lines = new string[0];
            this.nameTextBox.Location = new System.Drawing.Point(140, 0);
            this.nameTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.nameTextBox.MaxLength = 32767;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.PasswordChar = '\0';
            this.nameTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.nameTextBox.SelectedText = "";
            this.nameTextBox.Size = new System.Drawing.Size(300, 35);
            this.nameTextBox.TabIndex = 1;
            this.nameTextBox.UseSelectable = true;
            // 
            // phoneLabel
            // 
            this.phoneLabel.AutoSize = true;
            this.phoneLabel.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.phoneLabel.Location = new System.Drawing.Point(3, 95);
            this.phoneLabel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.phoneLabel.Name = "phoneLabel";
            this.phoneLabel.Size = new System.Drawing.Size(53, 20);
            this.phoneLabel.TabIndex = 2;
            this.phoneLabel.Text = "Phone";
            // 
            // phoneTextBox
            // 
            this.phoneTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.phoneTextBox.Lines = new string[0];
            this.phoneTextBox.Location = new System.Drawing.Point(140, 90);
            this.phoneTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.phoneTextBox.MaxLength = 32767;
            this.phoneTextBox.Name = "phoneTextBox";
            this.phoneTextBox.PasswordChar = '\0';
            this.phoneTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.phoneTextBox.SelectedText = "";
            this.phoneTextBox.Size = new System.Drawing.Size(300, 35);
            this.phoneTextBox.TabIndex = 3;
            this.phoneTextBox.UseSelectable = true;
            // 
            // submitButton
            // 
            this.submitButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.submitButton.FontSize = MetroFramework.MetroButtonSize.Tall;
            this.submitButton.Highlight = true;
            this.submitButton.Location = new System.Drawing.Point(372, 3);
            this.submitButton.Margin = new System.Windows.Forms.Padding(235, 3, 3, 3);
            this.submitButton.Name = "submitButton";
            this.submitButton.Size = new System.Drawing.Size(179, 54);
            this.submitButton.TabIndex = 9;
            this.submitButton.Text = "Send Request";
            this.submitButton.UseSelectable = true;
            this.submitButton.Click += new System.EventHandler(this.submitButton_Click);
            // 
            // logoPic
            // 
            this.logoPic.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.logoPic.Image = global::Jalmetec.App.Properties.Resources.jalmetec;
            this.logoPic.Location = new System.Drawing.Point(85, 4);
            this.logoPic.Margin = new System.Windows.Forms.Padding(4, 4, 4, 40);
            this.logoPic.Name = "logoPic";
            this.logoPic.Size = new System.Drawing.Size(393, 100);
            this.logoPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.logoPic.TabIndex = 5;
            this.logoPic.TabStop = false;
            // 
            // emailTextBox
            // 
            this.emailTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.emailTextBox.Lines = new string[0];
            this.emailTextBox.Location = new System.Drawing.Point(140, 45);
            this.emailTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.emailTextBox.MaxLength = 32767;
            this.emailTextBox.Name = "emailTextBox";
            this.emailTextBox.PasswordChar = '\0';
            this.emailTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.emailTextBox.SelectedText = "";
            this.emailTextBox.Size = new System.Drawing.Size(300, 35);
            this.emailTextBox.TabIndex = 2;
            this.emailTextBox.UseSelectable = true;
            // 
            // emailLabel
            // 
            this.emailLabel.AutoSize = true;
            this.emailLabel.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.emailLabel.Location = new System.Drawing.Point(3, 50);
            this.emailLabel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(58, 20);
            this.emailLabel.TabIndex = 6;
            this.emailLabel.Text = "Email *";
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.descriptionTextBox.ForeColor = System.Drawing.Color.LightGray;
            this.descriptionTextBox.Lines = new string[0];
            this.descriptionTextBox.Location = new System.Drawing.Point(140, 85);
            this.descriptionTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.descriptionTextBox.MaxLength = 32767;
            this.descriptionTextBox.Multiline = true;
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.PasswordChar = '\0';
            this.descriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.descriptionTextBox.SelectedText = "";
            this.descriptionTextBox.Size = new System.Drawing.Size(410, 68);
            this.descriptionTextBox.TabIndex = 6;
            this.descriptionTextBox.UseSelectable = true;
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.descriptionLabel.Location = new System.Drawing.Point(3, 90);
            this.descriptionLabel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(100, 20);
            this.descriptionLabel.TabIndex = 51;
            this.descriptionLabel.Text = "Description *";
            // 
            // screenshotCheckbox
            // 
            this.tableLayoutPanel2.SetColumnSpan(this.screenshotCheckbox, 2);
            this.screenshotCheckbox.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.screenshotCheckbox.Location = new System.Drawing.Point(10, 166);
            this.screenshotCheckbox.Margin = new System.Windows.Forms.Padding(10, 3, 0, 0);
            this.screenshotCheckbox.Name = "screenshotCheckbox";
            this.screenshotCheckbox.Size = new System.Drawing.Size(417, 31);
            this.screenshotCheckbox.TabIndex = 7;
            this.screenshotCheckbox.Text = "Include an image of my screen";
            this.screenshotCheckbox.UseSelectable = true;
            // 
            // requestServiceLabel
            // 
            this.requestServiceLabel.AutoSize = true;
            this.requestServiceLabel.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.requestServiceLabel.Location = new System.Drawing.Point(3, 372);
            this.requestServiceLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 30);
            this.requestServiceLabel.Name = "requestServiceLabel";
            this.requestServiceLabel.Size = new System.Drawing.Size(106, 20);
            this.requestServiceLabel.TabIndex = 53;
            this.requestServiceLabel.Text = "DESCRIPTION";
            // 
            // proviceContactInfoLabel
            // 
            this.proviceContactInfoLabel.AutoSize = true;
            this.proviceContactInfoLabel.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.proviceContactInfoLabel.Location = new System.Drawing.Point(3, 144);
            this.proviceContactInfoLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 30);
            this.proviceContactInfoLabel.Name = "proviceContactInfoLabel";
            this.proviceContactInfoLabel.Size = new System.Drawing.Size(189, 20);
            this.proviceContactInfoLabel.TabIndex = 54;
            this.proviceContactInfoLabel.Text = "CONTACT INFORMATION";
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.logoPic);
            this.flowLayoutPanel2.Controls.Add(this.proviceContactInfoLabel);
            this.flowLayoutPanel2.Controls.Add(this.contactInfoTableLayoutPanel);
            this.flowLayoutPanel2.Controls.Add(this.requestServiceLabel);
            this.flowLayoutPanel2.Controls.Add(this.tableLayoutPanel2);
            this.flowLayoutPanel2.Controls.Add(this.flowLayoutPanel1);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(20, 60);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(561, 754);
            this.flowLayoutPanel2.TabIndex = 58;
            // 
            // contactInfoTableLayoutPanel
            // 
            this.contactInfoTableLayoutPanel.AutoSize = true;
            this.contactInfoTableLayoutPanel.ColumnCount = 2;
            this.contactInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.contactInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.contactInfoTableLayoutPanel.Controls.Add(this.phoneTextBox, 1, 2);
            this.contactInfoTableLayoutPanel.Controls.Add(this.phoneLabel, 0, 2);
            this.contactInfoTableLayoutPanel.Controls.Add(this.nameTextBox, 1, 0);
            this.contactInfoTableLayoutPanel.Controls.Add(this.nameLabel, 0, 0);
            this.contactInfoTableLayoutPanel.Controls.Add(this.emailTextBox, 1, 1);
            this.contactInfoTableLayoutPanel.Controls.Add(this.emailLabel, 0, 1);
            this.contactInfoTableLayoutPanel.Location = new System.Drawing.Point(3, 197);
            this.contactInfoTableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 40);
            this.contactInfoTableLayoutPanel.Name = "contactInfoTableLayoutPanel";
            this.contactInfoTableLayoutPanel.RowCount = 3;
            this.contactInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.contactInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.contactInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.contactInfoTableLayoutPanel.Size = new System.Drawing.Size(440, 135);
            this.contactInfoTableLayoutPanel.TabIndex = 6;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.issueTypeComboBox, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.issueTypeLabel, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.screenshotCheckbox, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.descriptionTextBox, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.descriptionLabel, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.subjectLabel, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.subjectTextBox, 1, 1);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 425);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(3, 3, 3, 40);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 4;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(550, 197);
            this.tableLayoutPanel2.TabIndex = 55;
            // 
            // issueTypeComboBox
            // 
            this.issueTypeComboBox.ItemHeight = 24;
            this.issueTypeComboBox.Items.AddRange(new object[] {
            "Networking",
            "Other issue"});
            this.issueTypeComboBox.Location = new System.Drawing.Point(140, 0);
            this.issueTypeComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.issueTypeComboBox.MaxLength = 32767;
            this.issueTypeComboBox.Name = "issueTypeComboBox";
            this.issueTypeComboBox.Size = new System.Drawing.Size(240, 30);
            this.issueTypeComboBox.TabIndex = 4;
            this.issueTypeComboBox.UseSelectable = true;
            // 
            // issueTypeLabel
            // 
            this.issueTypeLabel.AutoSize = true;
            this.issueTypeLabel.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.issueTypeLabel.Location = new System.Drawing.Point(3, 5);
            this.issueTypeLabel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.issueTypeLabel.Name = "issueTypeLabel";
            this.issueTypeLabel.Size = new System.Drawing.Size(82, 20);
            this.issueTypeLabel.TabIndex = 53;
            this.issueTypeLabel.Text = "Issue Type";
            // 
            // subjectLabel
            // 
            this.subjectLabel.AutoSize = true;
            this.subjectLabel.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.subjectLabel.Location = new System.Drawing.Point(3, 45);
            this.subjectLabel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.subjectLabel.Name = "subjectLabel";
            this.subjectLabel.Size = new System.Drawing.Size(71, 20);
            this.subjectLabel.TabIndex = 54;
            this.subjectLabel.Text = "Subject *";
            // 
            // subjectTextBox
            // 
            this.subjectTextBox.FontSize = MetroFramework.MetroTextBoxSize.Medium;
            this.subjectTextBox.Lines = new string[0];
            this.subjectTextBox.Location = new System.Drawing.Point(140, 40);
            this.subjectTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.subjectTextBox.MaxLength = 32767;
            this.subjectTextBox.Name = "subjectTextBox";
            this.subjectTextBox.PasswordChar = '\0';
            this.subjectTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.subjectTextBox.SelectedText = "";
            this.subjectTextBox.Size = new System.Drawing.Size(410, 35);
            this.subjectTextBox.TabIndex = 5;
            this.subjectTextBox.UseSelectable = true;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.flowLayoutPanel1.Controls.Add(this.cancelButton);
            this.flowLayoutPanel1.Controls.Add(this.submitButton);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 665);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(558, 75);
            this.flowLayoutPanel1.TabIndex = 60;
            // 
            // cancelButton
            // 
            this.cancelButton.FontSize = MetroFramework.MetroButtonSize.Tall;
            this.cancelButton.Location = new System.Drawing.Point(3, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(131, 54);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseSelectable = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // FrmBrinefenRequest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(601, 834);
            this.Controls.Add(this.flowLayoutPanel2);
            this.Name = "FrmBrinefenRequest";
            ((System.ComponentModel.ISupportInitialize)(this.metroStyleManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.logoPic)).EndInit();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.contactInfoTableLayoutPanel.ResumeLayout(false);
            this.contactInfoTableLayoutPanel.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose; metroStyleManager is registered
        /// with it.
        /// </summary>
        private IContainer components;
        private MetroStyleManager metroStyleManager;
        private MetroFramework.Controls.MetroLabel nameLabel;
        private MetroFramework.Controls.MetroTextBox nameTextBox;
        /// <summary>
        /// FillExistingInfo appends " *" to its designer text when the contact came from the device
        /// customer fields.
        /// </summary>
        private MetroFramework.Controls.MetroLabel phoneLabel;
        private MetroFramework.Controls.MetroTextBox phoneTextBox;
        private MetroFramework.Controls.MetroButton submitButton;
        private System.Windows.Forms.PictureBox logoPic;
        private MetroFramework.Controls.MetroTextBox emailTextBox;
        private MetroFramework.Controls.MetroLabel emailLabel;
        /// <summary>
        /// Read by the description check and placed first in the built request text.
        /// </summary>
        private MetroFramework.Controls.MetroTextBox descriptionTextBox;
        private MetroFramework.Controls.MetroLabel descriptionLabel;
        private MetroFramework.Controls.MetroCheckBox screenshotCheckbox;
        private MetroFramework.Controls.MetroLabel requestServiceLabel;
        private MetroFramework.Controls.MetroLabel proviceContactInfoLabel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel contactInfoTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private MetroFramework.Controls.MetroLabel issueTypeLabel;
        private MetroFramework.Controls.MetroLabel subjectLabel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private MetroFramework.Controls.MetroButton cancelButton;
        private MetroFramework.Controls.MetroComboBox issueTypeComboBox;
        /// <summary>
        /// Checked by the second validation, which rejects whitespace-only text.
        /// </summary>
        private MetroFramework.Controls.MetroTextBox subjectTextBox;

        #endregion
    }
}
