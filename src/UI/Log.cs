/*
 * Writes warnings through System.Diagnostics.Trace, so configured trace listeners receive them.
 */
using System.Diagnostics;

namespace WelbeBex.Xplat.UI
{
	public static class Log
	{
		public static void Warning(string message)
		{
			Trace.TraceWarning(message);
		}
	}
}
