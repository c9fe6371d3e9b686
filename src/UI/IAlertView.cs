/*
 * Exposes whether an alert is showing; XAlertView reports true while its window exists.
 */
namespace WelbeBex.Xplat.UI
{
	public interface IAlertView
	{
		bool IsOpen { get; }
	}
}
