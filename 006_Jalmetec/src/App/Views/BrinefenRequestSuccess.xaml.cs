/*
 * Shows a confirmation window after a contact request, with branding and text taken from a contact
 * form policy. The window first sets its logo and icon. It then gives its view model the policy's
 * success title and body, plus a callback that closes the window; the view model's close command
 * calls that callback. Title and Body go through the base class's property accessors, each with a
 * default value.
 */
using CSharpFunctionalExtensions;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.Tools;
using Jalmetec.App.Commands;
using Jalmetec.App.ViewModels;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Jalmetec.App.Views {
  public partial class BrinefenRequestSuccess : Window {

    public BrinefenRequestSuccess() {
      this.InitializeComponent();
    }

    public BrinefenRequestSuccess(ContactFormPolicy requestFormPolicy) : this() {
      //Set branding elements
      if (!string.IsNullOrWhiteSpace(requestFormPolicy.LogoUrl) && Uri.TryCreate(requestFormPolicy.LogoUrl, UriKind.Absolute, out var logoUri)) {
        ShopLogo.Source = new BitmapImage(logoUri);
      } else {
        // With no usable absolute policy URL, the shared loader's logo is assigned only when the
        // loader returns one.
        LogoLoader.TryGetLogoForWpf().Map(logo => {
          ShopLogo.Source = logo;
          return (ImageSource)logo;
        });
      }
      // The icon is set only when one is available, with the resource icon supplied as a factory
      // fallback.
      BrandingUtils.GetIconForWpf(() => AppResourceUtils.GetFallbackIconFromResources()).Tap(icon => Icon = icon);
      DataContext = new BrinefenRequestSuccessViewModel(requestFormPolicy, () => Close());
    }
  }

  public class BrinefenRequestSuccessViewModel : ValidationViewModelBase {

    public BrinefenRequestSuccessViewModel() {
      // Body's default is empty text, so unless a value was stored this applies the built-in
      // thank-you message.
      if (string.IsNullOrWhiteSpace(Body)) {
        Body = "Thank you. We will be in touch with you shortly. For emergencies, please call 888-888-8888";
      }
    }

    public BrinefenRequestSuccessViewModel(ContactFormPolicy requestFormPolicy, Action close) {
      Title = requestFormPolicy.SuccessTitle;
      Body = requestFormPolicy.SuccessBody;
      
      CloseCommand = new RelayCommand(_ => {
        close();
      });
    }
    public string Title {
      get => Get<string>(() => Title, "Request sent successfully");
      set => Set(() => Title, value, true);
    }
    
    public string Body {
      get => Get<string>(() => Body, "");
      set => Set(() => Body, value, true);
    }

    public System.Windows.Input.ICommand CloseCommand { get; }
  }
}
