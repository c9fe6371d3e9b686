namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A font family and a size. A null Font in Alert.Configuration means WPF's default.
	/// </summary>
	public class Font
	{
		public string FamilyName { get; }
		public float Size { get; }

		public Font(string familyName, float size)
		{
			FamilyName = familyName;
			Size = size;
		}
	}
}
