/*
 * WPF window for a request form. It builds its view model from the injected services and policy,
 * picks a logo and an icon, and appends an asterisk to the labels of the fields the policy
 * requires.
 */
using System;
using System.Windows.Forms;
using CSharpFunctionalExtensions;
using Jalmetec.App.ViewModels;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using ZenveVia.Common.Tools;

namespace Jalmetec.App.Views
{
	/// <summary>
	/// Interaction logic for BrinefenRequestForm.xaml
	/// </summary>
	public partial class BrinefenRequestForm : ValidationViewModelWindow<BrinefenRequestFormViewModel>
	{
		/// <summary>
		/// Installs a parameterless view model; the public constructor chains here and then
		/// replaces it.
		/// </summary>
		private BrinefenRequestForm()
		{
			this.InitializeComponent();
			this.SetMinHeight();
			this.TypedDataContext = new BrinefenRequestFormViewModel();
		}

		public BrinefenRequestForm(IUserRequestService userRequestService, IFilesService filesService, ContactFormPolicy requestFormPolicy) : this()
		{
			// An absolute LogoUrl wins. A blank or relative one falls back to LogoLoader, and Tap
			// assigns only when a logo was found.
			if (!string.IsNullOrWhiteSpace(requestFormPolicy.LogoUrl) && Uri.TryCreate(requestFormPolicy.LogoUrl, UriKind.Absolute, out Uri logoUrl))
			{
				this.ShopLogo.Source = new System.Windows.Media.Imaging.BitmapImage(logoUrl);
			}
			else
			{
				LogoLoader.TryGetLogoForWpf().Tap(logo => this.ShopLogo.Source = logo);
			}

			BrandingUtils.GetIconForWpf(AppResourceUtils.GetFallbackIconFromResources).Tap(icon => Icon = icon);

			this.TypedDataContext = new BrinefenRequestFormViewModel(userRequestService, filesService, requestFormPolicy, this.Close);
			// However the form closes, sent or not, its screenshot goes with it.
			this.Closed += (sender, e) => this.TypedDataContext.DeleteScreenshot();

			// RequireName is nullable, so null counts as not required.
			if (requestFormPolicy.RequireName == true)
			{
				this.NameTextBlock.Text += " *";
			}

			// Any other requirement value leaves both labels unmarked.
			switch (requestFormPolicy.OtherFieldRequirements)
			{
				case RequestFormFieldRequirements.EmailOrPhoneNumber:
					{
						this.EmailTextBlock.Text += " *";
						this.PhoneTextBlock.Text += " *";
						break;
					}
				case RequestFormFieldRequirements.EmailRequired:
					{
						this.EmailTextBlock.Text += " *";
						break;
					}
				case RequestFormFieldRequirements.PhoneNumberRequired:
					{
						this.PhoneTextBlock.Text += " *";
						break;
					}
			}
		}

		/// <summary>
		/// Lowers MinHeight to the shortest screen working area so the form fits on every monitor;
		/// for example, MinHeight 900 with working areas of 1040 and 728 ends at 728.
		/// </summary>
		private void SetMinHeight()
		{
			foreach (Screen screen in Screen.AllScreens)
			{
				if (this.MinHeight > screen.WorkingArea.Height)
				{
					this.MinHeight = screen.WorkingArea.Height;
				}
			}
		}
	}
}
