using System.Windows;
using System.Windows.Media;

namespace Internal {
	public static class VisualTreeExtensions {
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static T FindAncestor<T> (DependencyObject element, string name) where T : FrameworkElement {
			// Starts at the parent, so the element itself is never returned; an empty or null name
			// matches any ancestor of type T.
			for (DependencyObject @do = VisualTreeHelper.GetParent (element); null != @do; @do = VisualTreeHelper.GetParent (@do))
				if (@do is T && (((T)@do).Name == name | string.IsNullOrEmpty (name)))
					return (T)@do;
			// Null when no ancestor matches.
			return default (T);
		}
	}
}
