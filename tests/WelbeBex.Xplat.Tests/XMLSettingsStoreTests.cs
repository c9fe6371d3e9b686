/*
 * Exercises XMLSettingsStore through typed round trips, defaults, nulls, arrays, secure strings,
 * removal, clearing, concurrent writes and a relocated copy of the library. Stored reads
 * settings.xml straight from disk, so checks through it see what was saved and not only what is
 * held in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using System.Threading;
using System.Xml.Linq;
using WelbeBex.Xplat.Generic;
using Xunit;

namespace WelbeBex.Xplat.Tests
{
	// The store keeps one document per process, so all of its tests stay in this class and run one
	// after another, each with keys of its own.
	public class XMLSettingsStoreTests
	{
		readonly ISettingsStore store = new XMLSettingsStore ();

		/// <summary>
		/// Element returns null when the file has no element of that name, which the deletion and
		/// clearing checks rely on; Load throws if the file does not exist yet.
		/// </summary>
		static XElement Stored (string name)
		{
			var path = Path.Combine (Path.GetDirectoryName (typeof (XMLSettingsStore).Assembly.Location), "settings.xml");
			return XDocument.Load (path).Root.Element (name);
		}

		[Fact]
		public void TypedValuesRoundTripThroughTheFileBesideTheProgram ()
		{
			store.SetString ("TypedString", "hello");
			store.SetBool ("TypedBool", true);
			store.SetInt ("TypedInt", -42);
			// 1L << 40 is 1,099,511,627,776, beyond int's range, so a value cut to 32 bits would
			// fail the check.
			store.SetLong ("TypedLong", 1L << 40);
			store.SetFloat ("TypedFloat", 1.5f);
			store.SetDouble ("TypedDouble", 0.25);

			Assert.Equal ("hello", store.GetString ("TypedString"));
			Assert.True (store.GetBool ("TypedBool"));
			Assert.Equal (-42, store.GetInt ("TypedInt"));
			Assert.Equal (1L << 40, store.GetLong ("TypedLong"));
			Assert.Equal (1.5f, store.GetFloat ("TypedFloat"));
			Assert.Equal (0.25, store.GetDouble ("TypedDouble"));
			Assert.Equal ("-42", Stored ("TypedInt").Value);
			Assert.Equal ("hello", Stored ("TypedString").Value);
		}

		[Fact]
		public void TheFileStaysBesideAProgramInAFolderWithASpace ()
		{
			// A random folder under temp, then a subfolder whose name holds a space and a #,
			// characters that a URI form of the path would escape or read as a fragment.
			var folder = Path.Combine (Path.GetTempPath (), Path.GetRandomFileName (), "my app #2");
			Directory.CreateDirectory (folder);
			var library = Path.Combine (folder, "WelbeBex.Xplat.dll");
			File.Copy (typeof (XMLSettingsStore).Assembly.Location, library);

			// Each load context has its own copy of the store, so the second one reads the file afresh.
			foreach (var write in new[] { true, false })
			{
				// A collectible context with no name loads the copy as a separate assembly, so its
				// type and static state are apart from the store the other tests use.
				var type = new AssemblyLoadContext (null, true).LoadFromAssemblyPath (library).GetType (typeof (XMLSettingsStore).FullName);
				var other = Activator.CreateInstance (type);
				// Reflection needs every argument, optional ones included, so the arrays match
				// SetString(key, value, synchronously) and GetString(key, defaultValue).
				if (write)
					type.GetMethod ("SetString").Invoke (other, new object[] { "Moved", "here", false });
				Assert.Equal ("here", type.GetMethod ("GetString").Invoke (other, new object[] { "Moved", null }));
			}
			Assert.Equal ("here", XDocument.Load (Path.Combine (folder, "settings.xml")).Root.Element ("Moved").Value);
			Directory.Delete (Path.GetDirectoryName (folder), true);
		}

		[Fact]
		public void WritesFromSeveralThreadsAreAllKept ()
		{
			// Rounds on a small file keep each save short, so the threads' writes often meet. Plain
			// threads, as the test runner may run a parallel loop's bodies one after another.
			for (var round = 0; round < 40; round++)
			{
				store.Clear ();
				// Eight threads each write 50 distinct keys named Thread{n}_{i}, so each round
				// expects 8 × 50 = 400 keys.
				var threads = Enumerable.Range (0, 8).Select (thread => new Thread (() => {
					for (var i = 0; i < 50; i++)
						store.SetInt ($"Thread{thread}_{i}", i);
				})).ToList ();
				threads.ForEach (thread => thread.Start ());
				// Join waits for every writer before any read, so a missing value means a lost
				// write, not a late one.
				threads.ForEach (thread => thread.Join ());

				for (var thread = 0; thread < 8; thread++)
					for (var i = 0; i < 50; i++)
						Assert.Equal (i, store.GetInt ($"Thread{thread}_{i}"));
				// This counts Thread-prefixed siblings of Thread0_0 in the file; a count of 400
				// means no save dropped another thread's keys.
				Assert.Equal (400, Stored ("Thread0_0").Parent.Elements ().Count (element => element.Name.LocalName.StartsWith ("Thread")));
			}
		}

		[Fact]
		public void MissingOrUnparsableValueGivesTheDefault ()
		{
			store.Remove ("DefaultMissing");
			store.SetString ("DefaultUnparsable", "not a number");

			Assert.Equal ("fallback", store.GetString ("DefaultMissing", "fallback"));
			Assert.Equal (7, store.GetInt ("DefaultMissing", 7));
			// An unparsable value gives the supplied default, and with no default it gives null,
			// as the GetDouble check shows.
			Assert.Equal (7, store.GetInt ("DefaultUnparsable", 7));
			Assert.Null (store.GetDouble ("DefaultUnparsable"));
			Assert.False (store.GetBool ("DefaultUnparsable", false));
		}

		[Fact]
		public void NullValueDeletesTheSetting ()
		{
			store.SetString ("NullString", "value");
			store.SetInt ("NullInt", 3);

			// Setting null deletes the key rather than storing an empty value, as the Contains and
			// file checks confirm.
			store.SetString ("NullString", null);
			store.SetInt ("NullInt", null);

			Assert.False (store.Contains ("NullString"));
			Assert.Null (store.GetInt ("NullInt"));
			Assert.Null (Stored ("NullString"));
		}

		[Fact]
		public void NullKeyThrows ()
		{
			Assert.Throws<ArgumentNullException> (() => store.GetString (null));
			Assert.Throws<ArgumentNullException> (() => store.SetInt (null, 1));
			Assert.Throws<ArgumentNullException> (() => store.GetStringArray (null));
			Assert.Throws<ArgumentNullException> (() => store.SetSecureString (null, "secret"));
			Assert.Throws<ArgumentNullException> (() => store.Remove (null));
		}

		[Fact]
		public void StringArraysRoundTrip ()
		{
			// A value with a space and an empty string check that the stored form keeps element
			// boundaries and empty entries.
			store.SetStringArray ("ArrayFull", new[] { "a", "b c", "" , "d" });
			store.SetStringArray ("ArrayEmpty", new string[0]);
			store.Remove ("ArrayMissing");

			Assert.Equal (new[] { "a", "b c", "", "d" }, store.GetStringArray ("ArrayFull"));
			// An empty array reads back empty, not null, so it stays distinct from a missing key.
			Assert.Empty (store.GetStringArray ("ArrayEmpty"));
			Assert.Equal (new[] { "x" }, store.GetStringArray ("ArrayMissing", new[] { "x" }));
		}

		[Fact]
		public void SecureStringRoundTripsAndIsNotStoredAsPlainText ()
		{
			store.SetSecureString ("Secret", "pa55 wörd");
			// A secure value lives under an element named SECURE_ plus the key, apart from any
			// plain key of the same name.
			var first = Stored ("SECURE_Secret").Value;
			Assert.Equal ("pa55 wörd", store.GetSecureString ("Secret"));

			store.SetSecureString ("Secret", "pa55 wörd");
			var second = Stored ("SECURE_Secret").Value;

			Assert.Equal ("pa55 wörd", store.GetSecureString ("Secret"));
			Assert.DoesNotContain ("pa55", first);
			// Writing the same secret twice must give different stored text, so the encoding
			// varies with each write.
			Assert.NotEqual (first, second);
		}

		[Fact]
		public void RemovingAndClearingTouchOnlyWhatTheyShould ()
		{
			store.SetString ("Shared", "plain");
			store.SetSecureString ("Shared", "secret");
			store.SetSecureString ("Other", "other secret");

			// A plain value and a secure value share the key Shared; removing the secure one must
			// leave the plain one and the other secret.
			store.RemoveSecureString ("Shared");
			Assert.Null (store.GetSecureString ("Shared"));
			Assert.Equal ("plain", store.GetString ("Shared"));
			Assert.Equal ("other secret", store.GetSecureString ("Other"));

			store.SetSecureString ("Shared", "secret");
			store.ClearSecureStrings ();
			Assert.Null (store.GetSecureString ("Shared"));
			Assert.Null (store.GetSecureString ("Other"));
			Assert.Equal ("plain", store.GetString ("Shared"));

			store.SetSecureString ("Kept", "kept secret");
			store.Clear ();
			Assert.False (store.Contains ("Shared"));
			Assert.Null (Stored ("Shared"));
			Assert.Equal ("kept secret", store.GetSecureString ("Kept"));
		}
	}
}
