/*
 * CreateView ignores the element it extends and forwards the configuration delegate to
 * ViewFactory.CreateView.
 */
using System.Windows;

namespace WelbeBex.Xplat.UI
{
	public static class WPFExtensions
	{
		public static TView CreateView<TView> (this UIElement element, ViewConfigurationDelegate<TView> configurationDelegate = null) where TView : class, IView
		{
			return ViewFactory.CreateView<TView> (configurationDelegate);
		}
	}
}
