/*
 * Backs a support request form. The main constructor takes a ContactFormPolicy, which supplies the
 * instruction text, the required-field rules and the ticket fields. It pre-fills the contact
 * fields from the contact stored for the device and saves a screenshot to a temp file right away.
 * SendRequest validates the input, builds the request text and contact text, and passes them with
 * the policy fields to the request service. On success it shows a confirmation form and closes; on
 * failure it shows an error and keeps the form open.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Jalmetec.Contracts;
using Jalmetec.Tools;
using Jalmetec.App.Commands;
using System.Windows;
using Jalmetec.App.Utils;
using Jalmetec.Contracts.Models;

namespace Jalmetec.App.ViewModels
{
    public class BrinefenRequestFormViewModel : ValidationViewModelBase
    {
        private readonly IUserRequestService _userRequestService;
        private readonly IFilesService _filesService;
        private readonly Action _close;
        /// <summary>
        /// These hold the stored contact and serve as defaults for the contact properties.
        /// GetContactInfoDescription also compares against them to see whether the user edited
        /// anything.
        /// </summary>
        private string _initialContactName;
        private string _initialContactEmail;
        private string _initialContactPhone;
        private readonly string _screenshotPath;
        private readonly ContactFormPolicy _requestFormPolicy;

        /// <summary>
        /// The parameterless constructor only fills in placeholder instruction text and leaves
        /// every service, the policy and the screenshot path null.
        /// </summary>
        public BrinefenRequestFormViewModel()
        {
            if (string.IsNullOrWhiteSpace(InstructionsTitle))
            {
                InstructionsTitle = "This a welcome message :)";
            }

            if (string.IsNullOrWhiteSpace(InstructionsBody))
            {
                InstructionsBody = "This is some explanatory text about how to use this form and what to do to make your life easier. If you have an emergency pick up the phone and call 555-555-555 and ask for Sam. For anything else, please fill out the fields below and we'll get back to you ASAP.";
            }

            NotSendingRequest = true;
        }

        /// <summary>
        /// The initial contact values are filled in before the contact properties are read, so
        /// those properties can use them as defaults.
        /// </summary>
        public BrinefenRequestFormViewModel(IUserRequestService userRequestService, IFilesService filesService, ContactFormPolicy requestFormPolicy, Action close)
        {
            _userRequestService = userRequestService;
            _filesService = filesService;
            _close = close;
            _requestFormPolicy = requestFormPolicy;

            WindowTitle = !string.IsNullOrWhiteSpace(requestFormPolicy.InstructionsTitle)
                ? requestFormPolicy.InstructionsTitle : "Request form";

            InstructionsTitle = requestFormPolicy.InstructionsTitle;
            InstructionsBody = requestFormPolicy.InstructionsBody;

            GetBrinefenAssignedToAssetContactInfo()
                .Tap(brinefenContact =>
                {
                    FillExistingInfo(brinefenContact.Name, brinefenContact.Email, brinefenContact.Phone);
                });

            CloseCommand = new SimpleCommand(_ =>
            {
                close();
            });
            // The screenshot is captured whenever the form is built, whatever TakeScreenshot says.
            // The checkbox only decides whether the file is attached when sending.
            _screenshotPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            ScreenCapture.TakeSnapshot(_screenshotPath);

            AddValidations(requestFormPolicy);

            NotSendingRequest = true;
        }

        public SimpleCommand CloseCommand { get; }

        public string WindowTitle
        {
            get => Get(() => WindowTitle, "Request form");
            set => Set(() => WindowTitle, value);
        }

        /// <summary>
        /// The instruction area has text to show when either the title or the body is non-blank.
        /// </summary>
        public bool HasInstructionText =>
            !string.IsNullOrWhiteSpace(InstructionsTitle) || !string.IsNullOrWhiteSpace(InstructionsBody);

        public string InstructionsTitle
        {
            get => Get(() => InstructionsTitle, "");
            set => Set(() => InstructionsTitle, value);
        }

        public string InstructionsBody
        {
            get => Get(() => InstructionsBody, "");
            set => Set(() => InstructionsBody, value);
        }

        public string ContactName
        {
            // Until the user types, this returns the stored contact name, or null when there is no
            // stored contact.
            get => Get(() => ContactName, _initialContactName);
            set => Set(() => ContactName, value);
        }

        public string ContactEmail
        {
            get => Get(() => ContactEmail, _initialContactEmail);
            set => Set(() => ContactEmail, value);
        }

        public string ContactPhone
        {
            get => Get(() => ContactPhone, _initialContactPhone);
            set => Set(() => ContactPhone, value);
        }

        public string Subject
        {
            get => Get(() => Subject, "");
            set => Set(() => Subject, value);
        }

        public string Description
        {
            get => Get(() => Description, "");
            set => Set(() => Description, value);
        }

        public bool TakeScreenshot
        {
            get => Get(() => TakeScreenshot, false);
            set => Set(() => TakeScreenshot, value);
        }

        /// <summary>
        /// This is false only while the send awaits the service, and is restored to true after the
        /// service call completes.
        /// </summary>
        public bool NotSendingRequest
        {
            get => Get(() => NotSendingRequest, true);
            set => Set(() => NotSendingRequest, value);
        }

        /// <summary>
        /// A new command is created on each read of this property.
        /// </summary>
        public AsyncRelayCommand SendRequestCommand => new AsyncRelayCommand(async _ => await SendRequest());

        /// <summary>
        /// Deletes the screenshot taken for this form, if it is still there.
        /// </summary>
        public void DeleteScreenshot() => new TempFile(_filesService, _screenshotPath).Dispose();

        /// <summary>
        /// Fills only the fields, without raising any change notice. It must therefore run before
        /// the contact properties are first read.
        /// </summary>
        private void FillExistingInfo(string name, string email, string phone)
        {
            _initialContactName = name;
            _initialContactEmail = email;
            _initialContactPhone = phone;
        }

        public async Task SendRequest()
        {
            // If any rule added in AddValidations fails, nothing is sent and the form stays open.
            if (!Validate())
            {
                return;
            }

            // This applies only when a screenshot was asked for but no file exists. If the user
            // declines to send without it, the form closes unsent. When no UI is available, the
            // request goes out without the screenshot.
            if (TakeScreenshot && !File.Exists(_screenshotPath) && IsUiAvailable && 
                MessageBox.Show("There was a problem capturing a screenshot.  Send the request anyway?", "Screenshot Failure", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                _close.Invoke();
                return;
            }

            NotSendingRequest = false;

            // The screenshot stays for a retry after a failed send; the window deletes it once it
            // closes (DeleteScreenshot).
            var contactInfoList = GetContactInfoDescription().ToList();
            // When the contact was edited, the stored and entered blocks are joined by a separator
            // line. Otherwise the single block is used as is.
            var contactDescription = string.Join("\n\n===========================\n\n", contactInfoList);

            var description = $"Subject:\n{Subject}\n\nDescription:\n{Description}";

            // The screenshot path is passed only when it is wanted and the file exists; otherwise
            // null is sent.
            var sent = await _userRequestService.SendBrinefenRequestService(Subject, 
                description, _requestFormPolicy.TicketProblemType,  _requestFormPolicy.UserId , _requestFormPolicy.TicketTypeId, contactDescription,
                TakeScreenshot && File.Exists(_screenshotPath) ? _screenshotPath : null, _requestFormPolicy.CustomFields);

            NotSendingRequest = true;

            if (!sent )
            {
                if (IsUiAvailable)
                {
                    // The policy may set its own error text. A blank title or body falls back to
                    // the built-in wording.
                    var msg = _requestFormPolicy?.DefaultError?.Body;
                    var errorTitle = _requestFormPolicy?.DefaultError?.Title;

                    var errorMsg = !string.IsNullOrWhiteSpace(msg) ? msg : "There was a problem sending the request.  Try again or check your internet connection.";
                    var title = !string.IsNullOrWhiteSpace(errorTitle) ? errorTitle : "Request Failed";

                    MessageBox.Show(errorMsg, title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // On success the confirmation form opens before this form closes.
                StaticResolver.CreateFrmBrinefenRequestSuccess(_requestFormPolicy).Show();
                _close.Invoke();
            }
        }

        /// <summary>
        /// A stored contact counts when at least one of name, email or phone is non-blank; for
        /// example, an email alone still pre-fills the form. A missing or fully blank contact gives
        /// a failure, so nothing is pre-filled.
        /// </summary>
        private Result<BrinefenContact> GetBrinefenAssignedToAssetContactInfo()
        {
            var rawContact = _userRequestService.Device.BrinefenOptionStorage.Contact;

            if (rawContact == null || (string.IsNullOrWhiteSpace(rawContact.Name) 
                && string.IsNullOrWhiteSpace(rawContact.Email) 
                && string.IsNullOrWhiteSpace(rawContact.Phone)))
            {
                return Result.Failure<BrinefenContact>("Contact is null or all contact info is empty");
            }

            return Result.Success(rawContact);
        }

        private IEnumerable<string> GetContactInfoDescription()
        {
            // For example, if the stored name is "A" and the user changes it to "B", two blocks
            // are returned: the stored contact and the entered contact. With no stored contact and
            // nothing typed, each value is still null, so one block is returned.
            if (ContactName != _initialContactName ||
                ContactEmail!= _initialContactEmail ||
                ContactPhone != _initialContactPhone)
            {
                var assignedContact = $"Assigned Contact Info:\nName: {_initialContactName}\nEmail: {_initialContactEmail}\nPhone: {_initialContactPhone}";
                var changedContact = $"Customer Entered Contact Info:\nName: {ContactName}\nEmail: {ContactEmail}\nPhone: {ContactPhone}";

                yield return assignedContact;
                yield return changedContact;
            }
            else
            {
                yield return $"Contact Info:\nName: {ContactName}\nEmail: {ContactEmail}\nPhone: {ContactPhone}";
            }
        }

        /// <summary>
        /// Subject and Description are always required. An email is checked for format only when
        /// one is entered, and only when the field loses focus.
        /// </summary>
        private void AddValidations(ContactFormPolicy requestFormPolicy)
        {
            //Subject
            AddRule(() => Subject, subj => !string.IsNullOrWhiteSpace(subj),
                "Required");

            //Description
            AddRule(() => Description, desc => !string.IsNullOrWhiteSpace(desc),
                "Required");

            //If they enter an email, make sure it's valid
            AddRule(() => ContactEmail, cEmail => string.IsNullOrWhiteSpace(cEmail) || RegexUtilities.IsValidEmail(cEmail),
                "Invalid email", ValidationTrigger.OnLostFocus);

            // RequireName is compared with true, so a null value leaves the name optional.
            if (requestFormPolicy.RequireName == true)
            {
                //User name
                AddRule(() => ContactName, cName => !string.IsNullOrWhiteSpace(cName),
                    "Required");
            }
            
            // These rules are added on top of the email format rule, so a required email must be
            // both present and valid.
            if (requestFormPolicy.OtherFieldRequirements.HasValue)
            {
                switch (requestFormPolicy.OtherFieldRequirements.Value)
                {
                    case RequestFormFieldRequirements.EmailRequired:
                        AddRule(() => ContactEmail, cEmail => !string.IsNullOrWhiteSpace(cEmail),
                            "Required");
                        break;
                    case RequestFormFieldRequirements.PhoneRequired:
                        AddRule(() => ContactPhone, cPhone => !string.IsNullOrWhiteSpace(ContactPhone),
                            "Required");
                        break;
                    case RequestFormFieldRequirements.BothRequired:
                        AddRule(() => ContactEmail, cEmail => !string.IsNullOrWhiteSpace(cEmail),
                            "Required");
                        AddRule(() => ContactPhone, cPhone => !string.IsNullOrWhiteSpace(cPhone),
                            "Required");
                        break;
                    // A single rule covers both fields, so filling either the email or the phone
                    // clears the error on both.
                    case RequestFormFieldRequirements.EitherRequired:
                        AddRuleForTwo(() => ContactEmail, () => ContactPhone,
                        (cEmail, cPhone) => !string.IsNullOrWhiteSpace(cPhone) || !string.IsNullOrWhiteSpace(cEmail), "Either email or phone is required");
                        break;
                    // A value outside the four listed cases adds no extra rule.
                    default:
                        return;
                }
            }
        }
    }
}
