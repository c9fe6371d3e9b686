/*
 * Describes the host device: operating system and version, identity, and screen size in points and
 * pixels, plus density.
 */
namespace WelbeBex.Xplat
{
	public interface IHostInfo
	{
		HostOS OperatingSystem { get; }
		string OperatingSystemVersion { get; }
		string DeviceDescription { get; }
		string DeviceIdentifier { get; }
		float ScreenDensity { get; }
		float ScreenWidthPoints { get; }
		float ScreenHeightPoints { get; }
		int ScreenWidthPixels { get; }
		int ScreenHeightPixels { get; }
	}
}
