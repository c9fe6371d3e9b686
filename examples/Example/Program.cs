/*
 * Counts launches and remembers the last arguments through an XMLSettingsStore. It prints what the
 * previous run saved before overwriting it, then prints a sample app's user agent.
 */
using System;
using WelbeBex.Xplat;
using WelbeBex.Xplat.Droid;
using WelbeBex.Xplat.Generic;

namespace Example
{
	class ExampleAppInfo : AndroidAppInfo
	{
		public override string DisplayName => "Café Example";
		public override Version Version => new Version (1, 2, 3);
	}

	static class Program
	{
		static void Main (string[] args)
		{
			ISettingsStore settings = new XMLSettingsStore ();

			// The default 0 means a first run reads 0 and prints launch number 1.
			var launches = settings.GetInt ("Launches", 0).Value + 1;
			Console.WriteLine ($"Launch number {launches}");
			Console.WriteLine ($"Previous arguments: {string.Join (" ", settings.GetStringArray ("Arguments", new string[0]))}");
			Console.WriteLine ($"Previous secret: {settings.GetSecureString ("FirstArgument", "(none)")}");

			settings.SetInt ("Launches", launches);
			settings.SetStringArray ("Arguments", args);
			settings.SetSecureString ("FirstArgument", args.Length > 0 ? args[0] : null);

			Console.WriteLine ($"User agent: {new ExampleAppInfo ().UserAgent}");
		}
	}
}
