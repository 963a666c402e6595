/*
 * Shows the Windows Forms notification-area icon and its context menu for Jalmetec and Brinefen,
 * and decides the icon's visibility, text and menu entries from the product name and the
 * trayHidden flag. The constructor and update_tray both go through UpdateTrayIcon. When that
 * method shows the icon, it sets the truncated text and the branding icon and rebuilds the menu
 * with load_context_menus. Menu entries and left clicks then open request, chat, remote-app or
 * sync-progress windows. The shop is held in a field, so those handlers use whatever update_tray
 * last supplied. Most entry points catch and log their own exceptions rather than letting them
 * reach callers.
 */
using Jalmetec.App;
using Jalmetec.Contracts.Models;
using System;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using ZenveVia.Common.Tools;
using Jalmetec.Tools;
using CSharpFunctionalExtensions;

namespace Jalmetec
{
    class SystemTray : IDisposable
    {
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.ComponentModel.IContainer mnuComponents;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Replaced by update_tray. The menu and click handlers read it only when they run, so
        /// dialogs opened later see the latest shop.
        /// </summary>
        private Shop shop;
        private readonly string deviceCustomerName;
        private frmSyncProgress progressForm;

        /// <summary>
        /// A default shop, empty texts and a null trayHidden. Under Brinefen, null hides the icon.
        /// </summary>
        public SystemTray() : this(new Shop(), "", "", null)
        {
        }
        /// <summary>
        /// Default labels. loadContextMenuText overwrites them with localized resource values, and
        /// request_service_button also feeds the Jalmetec tray text.
        /// </summary>
        public string about_button = "About";
        public string request_service_button = "Request Service";
        /// <summary>
        /// The shop and customer name are stored before the icon is built, because UpdateTrayIcon
        /// reads both when it composes the tray text.
        /// </summary>
        public SystemTray(Shop current_shop, string deviceCustomerName, string trayText, bool? trayHidden)
        {
            var path = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);
            shop = current_shop;
            this.deviceCustomerName = deviceCustomerName;
            InitializeNotifyIcon(trayText, trayHidden);
        }

        public void InitializeNotifyIcon(string trayText, bool? trayHidden)
        {
            try
            {
                // The NotifyIcon is created in this container and bound to the still-empty context
                // menu first, because UpdateTrayIcon may fill that menu straight away.
                this.mnuComponents = new System.ComponentModel.Container();
                this.contextMenu1 = new ContextMenu();

                notifyIcon = new System.Windows.Forms.NotifyIcon(this.mnuComponents)
                {
                    ContextMenu = contextMenu1,
                };

                UpdateTrayIcon(shop, trayText, trayHidden);

                // Right clicks open the attached ContextMenu through the NotifyIcon itself, so
                // this handler only has to deal with left clicks.
                notifyIcon.MouseClick += notifyIcon_MouseClick;
            }
            catch(Exception ex)
            {
                Serilog.Log.Error(ex, "Jalmetec - System Tray Error");
            }
        }

        public void set_progress_form(frmSyncProgress form)
        {
            this.progressForm = form;
        }

        /// <summary>
        /// trayHidden is a plain bool here, so the Brinefen null case in UpdateTrayIcon is reached
        /// only through the constructor. The shop field is swapped first, so the rebuilt text and
        /// any later dialogs use the new shop.
        /// </summary>
        public void update_tray(Shop new_shop, string trayText, bool trayHidden)
        {
            try
            {
                shop = new_shop;
                UpdateTrayIcon(new_shop, trayText, trayHidden);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("Updating system tray: " + ex.Message);
            }
        }

        public void Dispose()
        {
            if (notifyIcon != null)
            {
                // Hiding before disposing takes the icon out of the tray at once. Setting the
                // field to null turns a second Dispose into a no-op.
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                notifyIcon = null;
            }
        }

        private void load_context_menus()
        {
            try
            {
                // Clearing first means each rebuild from ShowTrayIcon replaces the entries instead
                // of appending duplicates.
                contextMenu1.MenuItems.Clear();
                // index is the next menu position. Example under Jalmetec: Request Service takes 0
                // and a remote app titled A takes 1. An untitled default app takes no slot, so the
                // next titled app takes 2.
                int index = 0;

                // Only Jalmetec gets the localized Request Service entry at the top. Other entries
                // start after it.
                if (ProductNameProvider.Instanse.Name == "Jalmetec")
                {
                    // This runs before the item is built so the entry gets the localized label. It
                    // also switches the current thread's culture to the user's language.
                    loadContextMenuText();
                    var requestServiceMenu = new MenuItem
                    {
                        Index = index,
                        Text = request_service_button
                    };

                    requestServiceMenu.Click +=
                        new EventHandler(RequestItem_Click);

                    contextMenu1.MenuItems.Add(requestServiceMenu);
                    index = 1;
                }

                // Each remote application is sorted by Type into a request-form entry, a live-chat
                // entry, or a generic remote-app entry.
                foreach (var remoteApp in StaticResolver.UserRequestService.RemoteApplications)
                {
                    switch (remoteApp.Type)
                    {
                        case "request":
                            // A request-form entry is skipped under Jalmetec, and also when it has
                            // no RequestFormPolicy. In both cases no menu slot is used.
                            if (ProductNameProvider.Instanse.IsJalmetec)
                            {
                                Serilog.Log.Warning("Got request form type in Jalmetec, this shouldn't be happening");
                                break;
                            }

                            if (remoteApp.RequestFormPolicy == null)
                            {
                                Serilog.Log.Warning("Got request form type in Brinefen, but RequestFormPolicy is null");
                                break;
                            }

                            // The policy is held in a local so the lambda keeps this entry's
                            // policy. Each click builds a new request form from it.
                            var requestFormPolicy = remoteApp.RequestFormPolicy;
                            var requestFormMenu = new MenuItem(remoteApp.Title,
                                (sender, e) => { StaticResolver.CreateFrmBrinefenRequest(requestFormPolicy).Show(); })
                            {
                                Index = index++,
                                Visible = true
                            };
                            contextMenu1.MenuItems.Add(requestFormMenu);
                            break;
                        case "live_chat":
                            // Live-chat entries are added whatever their title, and a click always
                            // opens the ChatManager chat window.
                            var chatServiceMenu = new MenuItem(remoteApp.Title, ChatServiceClickHandler)
                            {
                                Index = index++,
                                Visible = true
                            };
                            contextMenu1.MenuItems.Add(chatServiceMenu);

                            void ChatServiceClickHandler(object sender, EventArgs e)
                            {
                                StaticResolver.ChatManager.ShowChatWindow();
                            }
                            break;
                        default:
                            {
                                Serilog.Log.Information("Adding context menu item: {title}", remoteApp.Title);

                                // Every remote-app item shares one click handler, which passes the
                                // item's text to RemoteAppHandler. The title is therefore the only
                                // link from a menu item back to its application.
                                var rmmMenuItem = new MenuItem
                                {
                                    Index = index,
                                    Text = remoteApp.Title
                                };

                                rmmMenuItem.Click +=
                                    new EventHandler(this.menuItemRMM_Click);

                                rmmMenuItem.Visible = true;

                                // Untitled apps are built but never added. index advances only for
                                // added items, so positions stay contiguous.
                                if (!string.IsNullOrEmpty(remoteApp.Title))
                                {
                                    contextMenu1.MenuItems.Add(rmmMenuItem);

                                    index++;
                                }

                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error loading context menu");
            }
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Under Brinefen, Shift plus left click opens the sync progress window. It
                    // must be set through set_progress_form first.
                    if (System.Windows.Forms.Control.ModifierKeys == Keys.Shift
                        && ProductNameProvider.Instanse.IsBrinefen)
                    {
                        progressForm.Show();
                    }
                    else if (ProductNameProvider.Instanse.IsBrinefen)
                    {
                        // Brinefen refuses dialogs in show_form, so a plain left click opens the
                        // same menu a right click would.
                        ShowContextMenu(notifyIcon);
                    }
                    else if (ProductNameProvider.Instanse.IsJalmetec)
                    {
                        // Under Jalmetec, a left click opens the request dialog for the shop and
                        // the device read at click time.
                        show_form(new frmRequestService(shop, StaticResolver.UserRequestService.Device));
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception from these paths is logged and reported to the user as the service
                // being unavailable.
                Serilog.Log.Error(ex, "Jalmetec - Request Form MenuItem RMM Error");
                ShowWarningMessageServerUnavailable();
            }
        }

        /// <summary>
        /// NotifyIcon offers no public call to open its menu, so its non-public ShowContextMenu
        /// instance method is invoked by reflection. If the method is not found, nothing happens.
        /// Any exception becomes a failed Result that is handled by ResultExt.LogWarning.
        /// </summary>
        private static Result ShowContextMenu(NotifyIcon notifyIcon)
        {
            return Result.Try(() =>
            {
                var method = typeof(NotifyIcon).GetMethod("ShowContextMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                method?.Invoke(notifyIcon, null);
            }, ResultExt.LogWarning("ShowContextMenu"));
        }

        /// <summary>
        /// Sender is always one of the remote-app menu items wired in load_context_menus, so the
        /// cast holds.
        /// </summary>
        private void menuItemRMM_Click(object sender, EventArgs e)
        {
            try
            {
                var menuItem = (MenuItem) sender;
                RemoteAppHandler.run_app(menuItem.Text, StaticResolver.UserRequestService.RemoteApplications);
            }
            catch (CommunicationException ex)
            {
                // A CommunicationException from the System.ServiceModel channel is shown to the
                // user as service unavailable. Any other failure is only logged.
                Serilog.Log.Error(ex, "Jalmetec - Request Form MenuItem RMM Error");
                ShowWarningMessageServerUnavailable();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Jalmetec - Request Form MenuItem RMM Error");
            }
         }

        /// <summary>
        /// Opens the request dialog for the current shop. Device is fetched from the service at
        /// click time, so a service failure surfaces here as a CommunicationException.
        /// </summary>
        private void RequestItem_Click(object sender, EventArgs e)
        {
            try
            {
                show_form(new frmRequestService(shop, StaticResolver.UserRequestService.Device));
            }
            catch (CommunicationException ex)
            {
                Serilog.Log.Error(ex, "Jalmetec - Request Form MenuItem RMM Error");
                ShowWarningMessageServerUnavailable();
            }
            catch(Exception ex)
            {
                Serilog.Log.Warning("Showing form from system tray: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the about dialog with the shop name and the device install date, using the same
        /// error split as RequestItem_Click.
        /// </summary>
        private void AboutItem_Click(object sender, EventArgs e)
        {
            try
            {
                show_form(new frmAbout(shop.Name, StaticResolver.UserRequestService.Device.InstallDate));
            }
            catch (CommunicationException ex)
            {
                Serilog.Log.Error(ex, "Jalmetec - Request Form MenuItem RMM Error");
                ShowWarningMessageServerUnavailable();
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning("Showing form from system tray: " + ex.Message);
            }
        }

        /// <summary>
        /// Brinefen never opens these dialogs. For other products, the icon is hidden while the
        /// modal dialog is open so it cannot be clicked again.
        /// </summary>
        private void show_form(Form form)
        {
            try
            {
                if (ProductNameProvider.Instanse.Name == "Brinefen")
                {
                    Serilog.Log.Warning(
                        $"Reject opening SystemTray form in Brinefen ({form.GetType()}).");
                    return;
                }

                // ShowDialog blocks until the dialog closes, and the using block then disposes the
                // form. The icon comes back only after that, so it cannot be clicked while the
                // dialog is open.
                notifyIcon.Visible = false;
                using (form)
                {
                    form.ShowDialog();
                }
                notifyIcon.Visible = true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning("Showing form from system tray: " + ex.Message);
            }
        }

        private void ShowWarningMessageServerUnavailable()
        {
            MessageBox.Show("Brinefen Service unavailable. Please, reboot computer and try again.");
        }

        private void loadContextMenuText()
        {
            try
            {
                // The resource set is looked up in the assembly that holds frmRequestService. Both
                // thread cultures are set so GetString returns the user's language, which also
                // changes formatting for later code on this thread. An unknown language code makes
                // CultureInfo throw and leaves both labels unchanged. A missing key sets that
                // label to null.
                System.Resources.ResourceManager resManager = new System.Resources.ResourceManager("Jalmetec.App.WinFormStrings", typeof(Jalmetec.frmRequestService).Assembly);
                var lang = StaticResolver.UserRequestService.GetLanguage();
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(lang);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);

                about_button = resManager.GetString("iconAbout");
                request_service_button = resManager.GetString("btnRequest");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Jalmetec - Request Form ContextMenu Language Error");
            }
        }

        private void UpdateTrayIcon(Shop shp, string trayText, bool? trayHidden)
        {
            Serilog.Log.Debug("Updating tray icon");
            // The cases are tried in order. Jalmetec always shows the icon whatever trayHidden is.
            // Brinefen hides it on null or true. Any other product name reaches the default case
            // and only logs.
            switch (trayHidden)
            {
                /// Jalmetec - has no feature to update tray
                case var _ when ProductNameProvider.Instanse.MainName == "Jalmetec":
                    Serilog.Log.Information("It's Jalmetec (doesn't have trayHidden feature), just showing tray icon");
                    ShowTrayIcon();
                    break;
                /// Brinefen before cloud - trayHidden isn't loaded from web yet, hide tray by default
                case null when ProductNameProvider.Instanse.MainName == "Brinefen":
                    Serilog.Log.Information(
                        "trayHidden is null, it means it hasn't been loaded from web, hiding tray icon by default");
                    HideTrayIcon();
                    break;
                /// Brinefen after cloud - trayHidden has been loaded from web and is true, hide tray
                case true when ProductNameProvider.Instanse.MainName == "Brinefen":
                    Serilog.Log.Information(
                        "trayHidden is true, it means it hasn't been loaded from web, hiding tray icon");
                    HideTrayIcon();
                    break;
                /// Brinefen after cloud - trayHidden has been loaded from web and is false, show tray
                case false when ProductNameProvider.Instanse.MainName == "Brinefen":
                    Serilog.Log.Information("trayHidden is false, showing tray icon");
                    ShowTrayIcon();
                    break;
                default:
                    Serilog.Log.Error(
                        "All possible situations should be handled in patterns above, trayHidden is {trayHidden}, mainName is {mainName}",
                        trayHidden, ProductNameProvider.Instanse.MainName);
                    break;
            }

            // Only this path sets text, icon and menu. A hidden icon keeps its previous text and
            // menu until a later update shows it again.
            void ShowTrayIcon()
            {
                notifyIcon.Visible = true;
                // Windows Forms NotifyIcon rejects tooltip text longer than 63 characters, which
                // is why the text goes through Truncate.
                notifyIcon.Text = GetTrayIconTextTruncated();

                // GetIcon is given the embedded resource icon as a fallback. Tap assigns the icon
                // only when the result succeeds; otherwise the current icon stays.
                BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources)
                    .Tap((icon) => notifyIcon.Icon = icon);

                load_context_menus();
            }

            Icon SetNewTrayIcon(Icon icon) => this.notifyIcon.Icon = icon;

            void HideTrayIcon()
            {
                notifyIcon.Visible = false;
            }

            string GetTrayIconTextTruncated() => Truncate(GetTrayIconText(), 63);

            // Explicit tray text wins. Otherwise Jalmetec shows the shop name with the request
            // label, and other products show the shop name and the customer name.
            string GetTrayIconText()
            {
                if (!string.IsNullOrEmpty(trayText))
                {
                    return trayText;
                }

                if (ProductNameProvider.Instanse.Name == "Jalmetec")
                {
                    return shp.Name + " " + request_service_button;
                }

                // Example: shop "Desk 4" with customer name "Front" gives "Desk 4 - Front". An
                // empty customer name still leaves the trailing " - ".
                return shp.Name + " - " + deviceCustomerName;
            }
        }

        /// <summary>
        /// Keeps a string within maxLength by replacing its tail with an ellipsis. A 70-character
        /// string becomes its first 60 characters plus "...", 63 in all. maxLength must be at least
        /// 3 for the Substring length to be valid; the only caller passes 63.
        /// </summary>
        internal static string Truncate(string str, int maxLength)
        {
            if (str.Length <= maxLength) return str;

            return str.Substring(0, maxLength - 3) + "...";
        }

    }
}
