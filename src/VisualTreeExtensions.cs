/*
 * Walks up the WPF visual tree from an element to return the nearest ancestor of type T,
 * optionally matched by Name.
 */
using System.Windows;
using System.Windows.Media;

namespace Internal {
	public static class VisualTreeExtensions {
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static T FindAncestor<T> (DependencyObject element, string name) where T : FrameworkElement {
			// A null or empty name accepts the first ancestor of type T; null is returned when the
			// root is passed without a match.
			for (DependencyObject ancestor = VisualTreeHelper.GetParent (element); null != ancestor; ancestor = VisualTreeHelper.GetParent (ancestor))
				if (ancestor is T && (((T)ancestor).Name == name | string.IsNullOrEmpty (name)))
					return (T)ancestor;
			return default (T);
		}
	}
}
