/*
 * Chooses an alert's top band: its colours and its icon or progress bar.
 */
namespace WelbeBex.Xplat.UI
{
	public enum AlertMode
	{
		Info,
		Progress,
		Success,
		Failure
	}
}
