/*
 * Walks up WPF element trees to find the nearest element of a requested type, checking the
 * starting element first. Content elements take their content parent, or else their logical
 * parent. All other objects use their visual-tree parent.
 */
using System.Windows;
using System.Windows.Media;

namespace Jalmetec.App.Views {
  public static class AncestorFinder {

    public static DependencyObject GetParent(DependencyObject obj) {
      if (obj == null)
        return null;
      // VisualTreeHelper only handles visuals, so content elements need this separate branch.
      var contentElement = obj as ContentElement;
      if (contentElement != null) {
        var parentContentElement = ContentOperations.GetParent(contentElement);
        if (parentContentElement != null)
          return parentContentElement;
        var fce = contentElement as FrameworkContentElement;
        return fce != null ? fce.Parent : null;
      }
      return VisualTreeHelper.GetParent(obj);
    }

    public static T FindAncestorOrSelf<T>(DependencyObject obj) where T : DependencyObject {
      while (obj != null) {
        if (obj is T element) {
          return element;
        }
        obj = GetParent(obj);
      }
      // Reached when the start object is null or the chain runs out without a match.
      return null;
    }
  }
}
