/*
 * Supplies host details on Darwin systems. Subclasses must provide the operating system, version,
 * identifier and screen metrics. The device description is read from the kernel through
 * sysctlbyname, using the protected GetSystemProperty helper, which subclasses can also call for
 * other property names.
 */
using System;
using System.Runtime.InteropServices;

namespace WelbeBex.Xplat.Darwin
{

	public abstract class DarwinHostInfo : IHostInfo
	{

		public abstract HostOS OperatingSystem { get; }
		/// <summary>
		/// Reads the hw.machine kernel property; a subclass may override this to describe the
		/// device differently.
		/// </summary>
		public virtual string DeviceDescription => GetSystemProperty ("hw.machine");
		public abstract string OperatingSystemVersion { get; }
		public abstract string DeviceIdentifier { get; }
		public abstract float ScreenDensity { get; }
		public abstract float ScreenWidthPoints { get; }
		public abstract float ScreenHeightPoints { get; }
		public abstract int ScreenWidthPixels { get; }
		public abstract int ScreenHeightPixels { get; }

		[DllImport ("/usr/lib/libSystem.dylib")]
		private static extern int sysctlbyname ([MarshalAs (UnmanagedType.LPStr)] string property, IntPtr output, IntPtr oldLen, IntPtr newp, uint newlen);

		/// <summary>
		/// Uses two sysctlbyname calls. The first passes a null output buffer so the call only
		/// writes the required byte length into pLen. The second fills a buffer of exactly that
		/// length. The buffer is then read as a null-terminated ANSI string, and both unmanaged
		/// blocks are freed before returning.
		/// </summary>
		protected string GetSystemProperty (string property)
		{
			IntPtr pLen = Marshal.AllocHGlobal (sizeof (int));
			sysctlbyname (property, IntPtr.Zero, pLen, IntPtr.Zero, 0);

			var length = Marshal.ReadInt32 (pLen);

			// The length written by the first call sizes this buffer, so the second call's output
			// fits it.
			var pStr = Marshal.AllocHGlobal (length);
			sysctlbyname (property, pStr, pLen, IntPtr.Zero, 0);
			var result = Marshal.PtrToStringAnsi (pStr);
			Marshal.FreeHGlobal (pStr);
			Marshal.FreeHGlobal (pLen);
			return result;
		}
	}
}
