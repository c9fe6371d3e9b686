/*
 * Supplies application identity on Android, where Name is derived from DisplayName and the other
 * identity values throw unless a subclass overrides them.
 */
using System;
using System.Text.RegularExpressions;

namespace WelbeBex.Xplat.Droid
{
	public class AndroidAppInfo : IAppInfo
	{

		public virtual String Name
		{
			get
			{
				// Removes every run of characters outside the 0–127 ASCII range, so "Café App"
				// becomes "Caf App". This depends on DisplayName, which throws here unless
				// overridden.
				return Regex.Replace (DisplayName, "[^\u0000-\u007F]+", string.Empty);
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
