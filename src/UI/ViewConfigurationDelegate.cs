/*
 * Configures a new view; ViewFactory.CreateView calls it before returning the view.
 */
namespace WelbeBex.Xplat.UI
{
	public delegate void ViewConfigurationDelegate<TView>(TView view);
}
