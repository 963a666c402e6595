using System;

namespace Jalmetec.App.ViewModels
{
    /// <summary>
    /// The forms' view model base: ZenveVia's validation rules, and whether a person is there to
    /// answer a message box.
    /// </summary>
    public class ValidationViewModelBase : ZenveVia.Common.Tools.Wpf.ViewModels.ValidationViewModelBase
    {
        protected bool IsUiAvailable => Environment.UserInteractive;
    }
}
