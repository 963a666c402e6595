/*
 * Shows a topmost notification window with a localized message picked by resource id, the shop's
 * name and address, and a Request Service button. The caller learns whether the button was pressed
 * through service_requested after the window closes. The constructor fills in the message and shop
 * text, then grows the form to fit the message. The Load handler applies the branding colour,
 * localizes control texts, sizes the form and pins it to the bottom-right of the working area.
 * Language lookups here set the current thread's culture as they go.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenveVia.Common.Tools;
using MetroFramework.Forms;
using System.Resources;
using System.Threading;
using System.Globalization;
using CSharpFunctionalExtensions;
using Jalmetec.App;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
namespace Jalmetec
{
    public partial class frmTrigger : MetroForm
    {
        /// <summary>
        /// msgId is the resource key of the message. Setup failures are swallowed so the window
        /// still opens, and the branding icon is applied outside the try so that step runs either
        /// way.
        /// </summary>
        public frmTrigger(string msgId)
        {
            try
            {
                InitializeComponent();

                lblTriggerMsg.Text = pull_trigger_message(msgId);

                // The label auto-sizes with its width fixed at 472, so its bottom follows the
                // wrapped text. Example: Top 163 plus Height 60 gives 223, and the button top is
                // 272, so dif is -49, becomes 49, and the form grows by 49.
                int height_label = lblTriggerMsg.Top + lblTriggerMsg.Height;
                int height_btn = btnRequest.Top;
                int dif = height_label - height_btn;
                if (dif < 0) dif = dif * -1;
                this.Height += dif;

                this.StyleManager = this.metroStyleManager1;
                // Starts false. Only btnRequest_Click sets it, so closing the window any other way
                // reports no request.
                service_requested = false;
                var shop = StaticResolver.UserRequestService.Shop;
                lblShopName.Text = shop.Name;
                lblAddress.Text = shop.FullAddress;
            }
            catch (Exception) { }

            BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources)
                .Tap(icon => this.Icon = icon);
        }

        /// <summary>
        /// Tries the user's language, then English. Example: if lang is "de" and the id has no
        /// German string, the English text is returned. If neither lookup succeeds, or the language
        /// call throws, the result is an empty message.
        /// </summary>
        private static string pull_trigger_message(string alert)
        {
            try
            {
                var lang = StaticResolver.UserRequestService.GetLanguage();

                if (TryGetStringFromResources(lang, alert, out string result))
                {
                    return result;
                }
                else if (lang != "en" && TryGetStringFromResources("en", alert, out result))
                {
                    return result;
                }

                return "";
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Jalmetec - Trigger Message Pull Error");
            }
            return "";
        }

        public bool service_requested
        {
            get;
            set;
        }

        /// <summary>
        /// Sets both thread cultures as a side effect, so after an English fallback the thread
        /// stays in English. An unknown language code throws in CultureInfo, and that attempt
        /// returns false. GetString returns null for a missing id, which also gives false.
        /// </summary>
        private static bool TryGetStringFromResources(string lang, string resourceId, out string result)
        {
            try
            {
                ResourceManager resManager = new ResourceManager("Jalmetec.App.WinFormStrings", typeof(Jalmetec.frmRequestService).Assembly);
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                result = resManager.GetString(resourceId);
                return result != null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, $"The '{resourceId}' id is not found in resources for '{lang}'");
                result = null;
                return false;
            }
        }

        private void frmTrigger_Load(object sender, EventArgs e)
        {
            try
            {
                // BrandingColor is cast straight to MetroColorStyle, so its numbers must follow
                // that enum's values.
                this.metroStyleManager1.Style = (MetroFramework.MetroColorStyle)StaticResolver.UserRequestService.Shop.BrandingColor;
                this.lblTriggerMsg.Font = MetroFramework.MetroFonts.Label(MetroFramework.MetroLabelSize.Medium, MetroFramework.MetroLabelWeight.Regular);
                // Localization runs before the length check, so the check below sees the
                // translated button text.
                this.loadLanguage();

                if (this.btnRequest.Text.Count() > 20)
                {
                    this.btnRequest.FontSize = MetroFramework.MetroButtonSize.Small;
                }
                // The width is fixed at 335. When all five shop fields are exactly empty strings,
                // the form drops to a fixed 335 by 243.
                this.Size = new Size(335, this.Height);
                var shop = StaticResolver.UserRequestService.Shop;
                if (shop.Name == "" && shop.StreetAddress == "" && shop.CityAddress == "" && shop.ZipAddress == "" && shop.StateAddress == "")
                {
                     this.Size = new Size(335, 243);
                }

                // If a logo file exists under the program data folder, it replaces the designer's
                // image.
                string path = PathUtils.ToProgramDataPath("\\Images\\logo.png");
                if (System.IO.File.Exists(path))
                {
                    this.picLogo.Image = ImageUtils.LoadImage(path);
                }

                var screenArea = Screen.GetWorkingArea(this);
                // The form's bottom-right corner is placed at the bottom-right of the working
                // area, which excludes the taskbar, on the screen that holds the form.
                this.Location = new System.Drawing.Point((screenArea.Right - this.Size.Width), (screenArea.Bottom - this.Size.Height));
                metroLabel1.BringToFront();
                // Read again when the form closes, to measure how long the window was open.
                start_time = DateTime.Now;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Jalmetec - Trigger Window Load Error");
            }

            BrandingUtils.GetIcon(AppResourceUtils.GetFallbackIconFromResources)
                .Tap(icon => this.Icon = icon);
        }

        private void btnRequest_Click(object sender, EventArgs e)
        {
            // The flag is set before Close so it is already true when the caller checks it after
            // the window closes.
            this.service_requested = true;
            this.Close();
        }

        private void lblAddress_Click(object sender, EventArgs e)
        {

        }

        private void lblTriggerMsg_Click(object sender, EventArgs e)
        {

        }
        DateTime start_time;

        private void frmTrigger_FormClosed(object sender, FormClosedEventArgs e)
        {
            var width = this.Width;

            try
            {
                var duration_time = (DateTime.Now) - start_time;
                var duration_seconds = duration_time.Seconds;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Jalmetec - Trigger Window Close Error");
            }
        }


        private void loadLanguage()
        {
            try
            {
                string lang = StaticResolver.UserRequestService.GetLanguage();

                string resourceValue;
                // Resource keys are control names, such as btnRequest, the same key SystemTray
                // reads for its menu label. Only the form's direct children are visited. Controls
                // without a key keep their designer text, and a failure on one control does not
                // stop the others.
                ResourceManager resManager = new ResourceManager("Jalmetec.App.WinFormStrings", typeof(Jalmetec.frmRequestService).Assembly);
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(lang);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);

                foreach (var con in this.Controls)
                {
                    try
                    {
                        resourceValue = resManager.GetString(((Control)con).Name);
                        if (resourceValue != null) ((Control)con).Text = resourceValue;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Trigger WIndow Load Language Error");
            }
        }

        private void lblAddress_Click_1(object sender, EventArgs e)
        {

        }

        private void lblTriggerMsg_Click_1(object sender, EventArgs e)
        {

        }

        private void lblTriggerMsg_Click_2(object sender, EventArgs e)
        {

        }
    }
}
