/*
 * Reports Android as the host operating system. Every other host property, including version,
 * device description, identifier and all screen metrics, throws PlatformNotSupportedException when
 * read.
 */
namespace WelbeBex.Xplat.Droid
{

	public class AndroidHostInfo : IHostInfo
	{

		/// <summary>
		/// This is the only member that returns a value; it is a fixed constant and needs no
		/// platform call.
		/// </summary>
		public HostOS OperatingSystem => HostOS.Android;

		public string OperatingSystemVersion
		{
			get
			{
				throw new System.PlatformNotSupportedException ();
			}
		}

		public string DeviceDescription
		{
			get
			{
				throw new System.PlatformNotSupportedException ();
			}
		}

		/// <summary>
		/// Like the properties around it, this throws on read, so callers need a subclass or
		/// another IHostInfo to obtain a real value.
		/// </summary>
		public string DeviceIdentifier {
			get
			{
				throw new System.PlatformNotSupportedException ();
			}
		}

		public float ScreenDensity
		{
			get
			{
				throw new System.PlatformNotSupportedException ();
			}
		}

		public float ScreenWidthPoints
		{
			get
			{
				throw new System.PlatformNotSupportedException ();
			}
		}

		public float ScreenHeightPoints
		{
			get
			{
				throw new System.PlatformNotSupportedException ();
			}
		}

		public int ScreenWidthPixels
		{
			get
			{
				throw new System.PlatformNotSupportedException ();
			}
		}

		public int ScreenHeightPixels
		{
			get
			{
				throw new System.PlatformNotSupportedException ();
			}
		}
	}
}
