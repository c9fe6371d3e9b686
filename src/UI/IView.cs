namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A view. In WPF, a class that implements it is a UIElement.
	/// </summary>
	public interface IView
	{
	}
}
