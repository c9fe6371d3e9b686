/*
 * Describes the running app's names, version and user agent string.
 */
using System;

namespace WelbeBex.Xplat
{
	public interface IAppInfo
	{
		String Name { get; }
		String DisplayName { get; }
		Version Version { get; }
		String UserAgent { get; }
	}
}
