using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.App.Views;
using Jalmetec.App.ServiceCommunication;
using Jalmetec.Tools;
using Jalmetec.Service.Configuration;
using Serilog;

namespace Jalmetec.App
{
    /// <summary>
    /// Lazily creates process-wide singletons. The null-coalescing initialisation is not
    /// synchronised, so concurrent first access may build more than one instance.
    /// </summary>
    public static class StaticResolver
    {
        private static ChatNotificationService _chatManager;
        private static IUserRequestService _userRequestService;
        private static ICrashAnalyzerService _crashAnalyzerService;
        private static IFilesService _filesService;
        private static ChatChannel _chatChannel;

        /// <summary>
        /// Creates ChatNotificationService if it has not already been created and returns it.
        /// </summary>
        public static ChatNotificationService ChatManager =>
            _chatManager ?? (_chatManager = CreateChatManager());

        /// <summary>
        /// Creates IUserRequestService if it has not already been created and returns it.
        /// </summary>
        public static IUserRequestService UserRequestService =>
            _userRequestService ?? (_userRequestService = new UserRequestReliableService());

        /// <summary>
        /// Creates ICrashAnalyzerService if it has not already been created and returns it.
        /// </summary>
        public static ICrashAnalyzerService CrashAnalyzerService
        {
            get
            {
                // The crash analyzer shares the same UserRequestService instance.
                return _crashAnalyzerService ?? (_crashAnalyzerService = new CrashAnalyzerService(UserRequestService));
            }
        }

        /// <summary>
        /// Creates IFilesService if it has not already been created and returns it.
        /// </summary>
        private static IFilesService FilesService => _filesService ?? (_filesService = new FilesService());

        /// <summary>
        /// Creates ChatChannel if it has not already been created and returns it.
        /// </summary>
        private static ChatChannel ChatChannel => _chatChannel ?? (_chatChannel = CreateChatChannel());

        /// <summary>
        /// Creates and returns a BrinefenRequestForm.
        /// </summary>
        public static BrinefenRequestForm CreateFrmBrinefenRequest(ContactFormPolicy requestFormPolicy)
        {
            var form = new BrinefenRequestForm(UserRequestService, FilesService, requestFormPolicy);
            // A WPF window opened from a WinForms message loop needs this call to receive keyboard
            // input.
            System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(form);

            return form;
        }

        /// <summary>
        /// Creates and returns a BrinefenRequestSuccess window.
        /// </summary>
        public static BrinefenRequestSuccess CreateFrmBrinefenRequestSuccess(ContactFormPolicy requestFormPolicy)
        {
            var form = new BrinefenRequestSuccess(requestFormPolicy);
            System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(form);

            return form;
        }

        /// <summary>
        /// Создает и возвращает MessageBroadcast
        /// </summary>
        public static MessageBroadcast CreateMessageBroadcast(MessageBroadcastOptions options, string shopName = null)
        {
            var formMessageBroadcast = new MessageBroadcast
            {
                ViewModel = {CompanyName = shopName ?? UserRequestService.Shop.Name},
            };
            formMessageBroadcast.ViewModel.UpdateOptions(options);
            return formMessageBroadcast;
        }

        /// <summary>
        /// Creates ChatNotificationService.
        /// </summary>
        private static ChatNotificationService CreateChatManager()
        {
            // The chat manager subscribes to the channel events in its constructor, so the channel
            // and the manager are created together.
            var chatManager = new ChatNotificationService(ChatChannel, UserRequestService);
            chatManager.Initialize();
            return chatManager;
        }

        /// <summary>
        /// Creates a ChatChannel.
        /// </summary>
        private static ChatChannel CreateChatChannel()
        {
            // The channel is keyed to the device UUID, so creating it needs a reachable service.
            return new ChatChannel(BrinefenServiceConfiguration.Instance.ChatUrl, BrinefenServiceConfiguration.Instance.AuthUrl, UserRequestService.Device.Uuid, new WebsocketSharpFactory());
        }
    }
}
