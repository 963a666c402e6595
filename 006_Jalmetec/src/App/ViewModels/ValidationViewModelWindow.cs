using System.Windows;

namespace Jalmetec.App.ViewModels
{
    /// <summary>
    /// A window whose DataContext is a view model of type T.
    /// </summary>
    public class ValidationViewModelWindow<T> : Window where T : ValidationViewModelBase
    {
        public T TypedDataContext
        {
            get => DataContext as T;
            set => DataContext = value;
        }
    }
}
