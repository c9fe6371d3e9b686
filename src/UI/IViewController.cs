namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A screen of the app, implemented by the app's own classes.
	/// </summary>
	public interface IViewController
	{
	}
}
