namespace WelbeBex.Xplat
{
	public static class IAppInfoExtensions
	{
		/// <summary>
		/// "Name/Version", e.g. "Caf/1.2.3" for an app named "Caf" at version 1.2.3.
		/// </summary>
		public static string DefaultUserAgent (this IAppInfo appInfo)
		{
			return $"{appInfo.Name}/{appInfo.Version}";
		}
	}
}
