/*
 * Checks that AndroidAppInfo turns the display name Café into the Name Caf and builds UserAgent as
 * Name/Version, here Caf/1.2.3.
 */
using System;
using WelbeBex.Xplat.Droid;
using Xunit;

namespace WelbeBex.Xplat.Tests
{
	public class AndroidAppInfoTests
	{
		class CafeAppInfo : AndroidAppInfo
		{
			public override string DisplayName => "Café";
			public override Version Version => new Version (1, 2, 3);
		}

		[Fact]
		public void NameDropsNonAsciiAndUserAgentIsTheDefault ()
		{
			var appInfo = new CafeAppInfo ();

			Assert.Equal ("Caf", appInfo.Name);
			Assert.Equal ("Caf/1.2.3", appInfo.UserAgent);
		}
	}
}
