/*
 * Name, DisplayName and Version throw PlatformNotSupportedException unless a subclass overrides
 * them, while UserAgent is built from this instance by the shared DefaultUserAgent helper.
 */
using System;

namespace WelbeBex.Xplat.Darwin
{
	public abstract class DarwinAppInfo : IAppInfo
	{

		public virtual String Name
		{
			get
			{
				throw new PlatformNotSupportedException ();
			}
		}

		public virtual String DisplayName
		{
			get
			{
				throw new PlatformNotSupportedException ();
			}
		}

		public virtual Version Version
		{
			get
			{
				throw new PlatformNotSupportedException ();
			}
		}

		public virtual String UserAgent => IAppInfoExtensions.DefaultUserAgent (this);
	}
}
