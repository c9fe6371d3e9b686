/*
 * Holds an immutable ARGB colour that is built only through factories. FromRGB fixes alpha at 255,
 * so White and Black are opaque, and each read of them makes a new instance.
 */
namespace WelbeBex.Xplat.UI
{
	public class Colour
	{
		public byte A { get; }
		public byte R { get; }
		public byte G { get; }
		public byte B { get; }

		Colour(byte a, byte r, byte g, byte b)
		{
			A = a;
			R = r;
			G = g;
			B = b;
		}

		public static Colour FromARGB(byte a, byte r, byte g, byte b)
		{
			return new Colour(a, r, g, b);
		}

		/// <summary>
		/// An opaque colour.
		/// </summary>
		public static Colour FromRGB(byte r, byte g, byte b)
		{
			return new Colour(255, r, g, b);
		}

		public static Colour White => FromRGB(255, 255, 255);
		public static Colour Black => FromRGB(0, 0, 0);
	}
}
