/*
 * View model for a broadcast message window. The constructor loads the shop logo and the window
 * icon, and each is assigned only if loading succeeds. UpdateOptions later replaces the title and
 * the message from MessageBroadcastOptions.
 */
using Jalmetec.App.Commands;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CSharpFunctionalExtensions;
using Jalmetec.App.Utils;
using Jalmetec.Contracts.Models;
using ZenveVia.Common.Tools;
using Jalmetec.Tools;

namespace Jalmetec.App.ViewModels
{
    public class MessageBroadcastViewModel : ValidationViewModelBase
    {
        public MessageBroadcastViewModel() {

            LogoLoader.TryGetLogoForWpf()
                  .Tap(logo => ShopLogo = logo);

            BrandingUtils.GetIconForWpf(AppResourceUtils.GetFallbackIconFromResources)
                .Tap(icon => WindowIcon = icon);
        }

        /// <summary>
        /// Closes the window passed as the command parameter; any other parameter does nothing. A
        /// new command is created on each read.
        /// </summary>
        public ICommand CloseCommand => new RelayCommand(param =>
        {
            if (param is System.Windows.Window w)
            {
                w.Close();
            }
        });

        public string CompanyName
        {
            get => Get(() => CompanyName, "Your IT Admin");
            set => Set(() => CompanyName, value);
        }

        public string MessageBody
        {
            get => Get(() => MessageBody, "This is a message broadcast from your IT admin.");
            set => Set(() => MessageBody, value);
        }

        public ImageSource ShopLogo
        {
            get => Get(() => ShopLogo);
            set => Set(() => ShopLogo, value);
        }

        public ImageSource WindowIcon
        {
            get => Get(() => WindowIcon);
            set => Set(() => WindowIcon, value);
        }

        public string WindowTitle
        {
            // The fallback title is built from CompanyName each time it is read. With the default
            // company name it reads "Message From Your IT Admin".
            get => Get(() => WindowTitle, $"Message From {CompanyName}");
            set => Set(() => WindowTitle, value);
        }

        /// <summary>
        /// CompanyName is left unchanged, so the title set here replaces the one built from it.
        /// </summary>
        public void UpdateOptions(MessageBroadcastOptions options)
        {
            WindowTitle = options.Title;
            MessageBody = options.Message;
        }
    }
}
