/*
 * Names the operating systems a host can report through IHostInfo.
 */
namespace WelbeBex.Xplat
{
	public enum HostOS
	{
		Android,
		iOS,
		macOS
	}
}
