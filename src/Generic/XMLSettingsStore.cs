/*
 * Persists settings as child elements of a single settings root in an XML file beside the program.
 * The document is loaded or created lazily on first access and cached in a static field. Every
 * mutation and save is guarded by one shared lock, and each setter edits the element and then
 * saves the whole file. Secure strings live under prefixed element names. They are protected with
 * DPAPI on Windows, or with Rijndael and a fixed key with a random IV elsewhere, and are stored as
 * base64. Typed values are stored with ToString and read back with TryParse, falling back to the
 * caller's default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace WelbeBex.Xplat.Generic
{

	public class XMLSettingsStore : ISettingsStore
	{

		/// <summary>
		/// These ASCII bytes are the Rijndael key on non-Windows hosts. Its byte length sets the
		/// key size, so it must be 16, 24 or 32 bytes.
		/// </summary>
		static readonly byte[] secureKey = Encoding.ASCII.GetBytes ("REPLACE_WITH_32_CHAR_SECRET_KEY!");
		/// <summary>
		/// Joins string-array items into one element value. An item that itself contains this
		/// sequence splits into extra items when read back.
		/// </summary>
		const string arraySeparator = "~!~!~!~";
		/// <summary>
		/// Secure entries are stored under this prefix, which is how Clear and ClearSecureStrings
		/// tell them apart. A plain key that happens to start with it counts as secure for both
		/// methods.
		/// </summary>
		const string securePrefix = "SECURE_";

		static readonly RandomNumberGenerator random = RandomNumberGenerator.Create ();
		/// <summary>
		/// RijndaelManaged defaults to a 128-bit block, CBC mode and PKCS7 padding. This is why
		/// exactly 16 IV bytes are generated and stripped below.
		/// </summary>
		static readonly RijndaelManaged rijndael = new RijndaelManaged ();

		/// <summary>
		/// Built from the executing assembly's location, so the file sits next to the program
		/// rather than in a per-user folder.
		/// </summary>
		static readonly string nativeSettingsPath = Path.Combine (Path.GetDirectoryName (Assembly.GetExecutingAssembly ().Location), "settings.xml");
		/// <summary>
		/// Stays null until nativeSettings is first read. WriteToStore uses this field directly
		/// rather than the property.
		/// </summary>
		static XDocument nativeSettingsBacking;

		static XDocument nativeSettings
		{
			get
			{
				// Lock nativeSettingsPath so we don't end up with multiple XDocuments loaded at first launch when
				// multiple settings are accessed at the same time
				lock (nativeSettingsPath)
				{
					// Loading happens once, inside the lock, so concurrent first calls share one
					// document instance.
					if (nativeSettingsBacking == null)
					{
						// With no file yet, an empty settings root is created and saved
						// immediately, so the file exists after first access.
						if (!File.Exists (nativeSettingsPath))
						{
							nativeSettingsBacking = new XDocument ();
							nativeSettingsBacking.Add (new XElement ("settings"));
							WriteToStore (true);
						}
						else
						{
							// Load xml from file using handy Uri method to escape path
							nativeSettingsBacking = XDocument.Load (new Uri (nativeSettingsPath).ToString ());
						}
					}

					return nativeSettingsBacking;
				}
			}
		}

		public string GetString (string key, string defaultValue = null)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			// The key becomes an XML element name, so it must be a valid XML name. An element with
			// empty content returns "" rather than the default.
			var element = nativeSettings.Root.Element (key);
			return element != null ? element.Value : defaultValue;
		}

		public void SetString (string key, string value, bool synchronously = false)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			// A null value deletes the key instead of storing an empty element. A later GetString
			// then returns the caller's default.
			if (value == null)
			{
				Remove (key, synchronously);
				return;
			}

			WriteValue (key, value);
			WriteToStore (synchronously);
		}

		public string GetSecureString (string key, string defaultValue = null)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			string result = null;

			var encodedString = nativeSettings.Root.Element (securePrefix + key)?.Value;
			// An empty element counts as absent, so the default is returned. Any other text must
			// be valid base64, or FromBase64String throws.
			if (encodedString != null && encodedString.Length > 0)
			{
				var contents = Convert.FromBase64String (encodedString);

				byte[] buffer;
				// Values are read with the same platform branch that wrote them. A value written
				// under one branch cannot be decoded under the other, and DPAPI data only decrypts
				// for the same Windows user.
				if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform (System.Runtime.InteropServices.OSPlatform.Windows))
				{
					buffer = ProtectedData.Unprotect (contents, null, DataProtectionScope.CurrentUser);
				}
				else
				{
					// This isn't great encryption since the key is actually in the app, but it helps a little bit.
					var iv = contents.Take (16).ToArray ();
					// Stored layout is IV followed by ciphertext. For 20 plaintext bytes, PKCS7
					// pads to 32, so the stored blob is 48 bytes before base64.
					var encrypted = contents.Skip (16).ToArray ();
					var transform = rijndael.CreateDecryptor (secureKey, iv);
					buffer = Transform (encrypted, transform);
				}

				result = Encoding.UTF8.GetString (buffer);
			}

			return result ?? defaultValue;
		}

		public void SetSecureString (string key, string value)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			// Remove old values if they are stored
			RemoveSecureString (key);

			// Old entries are already removed above, so passing null leaves the key deleted with
			// nothing added.
			if (value != null)
			{
				var buffer = Encoding.UTF8.GetBytes (value);

				byte[] encodedData;
				if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform (System.Runtime.InteropServices.OSPlatform.Windows))
				{
					encodedData = ProtectedData.Protect (buffer, null, DataProtectionScope.CurrentUser);
				}
				else
				{
					// This isn't great encryption since the key is actually in the app, but it helps a little bit.
					var iv = new byte[16];
					// A fresh random IV per write means storing the same value twice yields
					// different ciphertexts.
					random.GetBytes (iv);
					var transform = rijndael.CreateEncryptor (secureKey, iv);
					encodedData = iv.Concat (Transform (buffer, transform)).ToArray ();
				}

				// Add is used rather than WriteValue because the prefixed name was just cleared,
				// so no element with this name exists. Secure writes are always saved
				// synchronously.
				lock (nativeSettingsPath)
					nativeSettings.Root.Add (new XElement (securePrefix + key, Convert.ToBase64String (encodedData)));
				WriteToStore (true);
			}
		}

		/// <summary>
		/// Disposing the CryptoStream flushes the final padded block into the MemoryStream. ToArray
		/// must come after the using block or the last block would be missing. MemoryStream still
		/// allows ToArray after it is closed.
		/// </summary>
		byte[] Transform (byte[] buffer, ICryptoTransform transform)
		{
			var stream = new MemoryStream ();
			using (var cryptoStream = new CryptoStream (stream, transform, CryptoStreamMode.Write))
			{
				cryptoStream.Write (buffer, 0, buffer.Length);
			}

			return stream.ToArray ();
		}

		public bool? GetBool (string key, bool? defaultValue = null)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			bool result;
			// A missing element becomes "", which fails to parse. Unparseable text also yields the
			// default instead of throwing.
			if (bool.TryParse (nativeSettings.Root.Element (key)?.Value ?? "", out result))
				return result;
			return defaultValue;
		}

		public void SetBool (string key, bool? value, bool synchronously = false)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			if (value == null)
			{
				Remove (key, synchronously);
				return;
			}

			WriteValue (key, value);
			WriteToStore (synchronously);
		}

		public int? GetInt (string key, int? defaultValue = null)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			int result;
			if (int.TryParse (nativeSettings.Root.Element (key)?.Value ?? "", out result))
				return result;
			return defaultValue;
		}

		public void SetInt (string key, int? value, bool synchronously = false)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			if (value == null)
			{
				Remove (key, synchronously);
				return;
			}

			WriteValue (key, value);
			WriteToStore (synchronously);
		}

		public long? GetLong (string key, long? defaultValue = null)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			long result;
			if (long.TryParse (nativeSettings.Root.Element (key)?.Value ?? "", out result))
				return result;
			return defaultValue;
		}

		public void SetLong (string key, long? value, bool synchronously = false)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			if (value == null)
			{
				Remove (key, synchronously);
				return;
			}

			WriteValue (key, value);
			WriteToStore (synchronously);
		}

		public float? GetFloat (string key, float? defaultValue = null)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			float result;
			// float and double parse with the current culture, the same culture that ToString in
			// WriteValue used when the value was stored.
			if (float.TryParse (nativeSettings.Root.Element (key)?.Value ?? "", out result))
				return result;
			return defaultValue;
		}

		public void SetFloat (string key, float? value, bool synchronously = false)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			if (value == null)
			{
				Remove (key, synchronously);
				return;
			}

			WriteValue (key, value);
			WriteToStore (synchronously);
		}

		public double? GetDouble (string key, double? defaultValue = null)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			double result;
			if (double.TryParse (nativeSettings.Root.Element (key)?.Value ?? "", out result))
				return result;
			return defaultValue;
		}

		public void SetDouble (string key, double? value, bool synchronously = false)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			if (value == null)
			{
				Remove (key, synchronously);
				return;
			}

			WriteValue (key, value);
			WriteToStore (synchronously);
		}

		public string[] GetStringArray (string key, string[] defaultValue = null)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			// Uses the plain string entry, so an absent key returns the default while an empty
			// entry returns an empty array.
			var value = GetString (key);
			if (value == null)
				return defaultValue;
			// "a~!~!~!~b" splits to ["a","b"]. Both an empty array and [""] are stored as "" and
			// read back as an empty array.
			return value.Length > 0 ? value.Split (arraySeparator) : new string[0];
		}

		public void SetStringArray (string key, string[] value, bool synchronously = false)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			if (value == null)
			{
				Remove (key, synchronously);
				return;
			}

			// ["a","b"] is stored as the single value "a~!~!~!~b".
			WriteValue (key, string.Join (arraySeparator, value));
			WriteToStore (synchronously);
		}

		public bool Contains (string key)
		{
			// Only plain keys are checked. A secure value under the same key is stored with the
			// prefix and is not found here.
			return nativeSettings.Root.Element (key) != null;
		}

		public void Remove (string key, bool synchronously = false)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			// Elements(key) removes every element with this name, so duplicates are cleared too.
			lock (nativeSettingsPath)
				nativeSettings.Root.Elements (key).Remove ();
			WriteToStore (synchronously);
		}

		public void RemoveSecureString (string key)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			// ToList snapshots the matches before any node is removed, so removal does not disturb
			// the enumeration.
			lock (nativeSettingsPath)
				foreach (var node in nativeSettings.Root.Elements (securePrefix + key).ToList ())
				{
					node.Remove ();
				}

			WriteToStore (true);
		}

		public void Clear (bool synchronously = false)
		{
			// Only unprefixed entries are removed, so secure strings survive Clear.
			lock (nativeSettingsPath)
				nativeSettings.Root.Elements ().Where (element => !element.Name.LocalName.StartsWith (securePrefix, StringComparison.Ordinal)).Remove ();
			WriteToStore (synchronously);
		}

		public void ClearSecureStrings ()
		{
			lock (nativeSettingsPath)
				nativeSettings.Root.Elements ().Where (element => element.Name.LocalName.StartsWith (securePrefix, StringComparison.Ordinal)).Remove ();
			WriteToStore (true);
		}

		static void WriteValue (string key, object value)
		{
			lock (nativeSettingsPath)
			{
				// Updates the first matching element or appends a new one. bool values are written
				// as True or False, which bool.TryParse accepts on read.
				var element = nativeSettings.Root.Element (key);
				if (element == null)
				{
					element = new XElement (key, value != null ? value.ToString () : null);
					nativeSettings.Root.Add (element);
				}
				else
				{
					element.Value = value != null ? value.ToString () : null;
				}
			}
		}

		/// <summary>
		/// Saves the whole cached document to the settings path under the shared lock, so a save
		/// never interleaves with an edit.
		/// </summary>
		static void WriteToStore (bool synchronously)
		{
			lock (nativeSettingsPath)
				nativeSettingsBacking.Save (nativeSettingsPath);
		}
	}
}
