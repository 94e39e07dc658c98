// Stand-in for OpenNETCF.Drawing (FontEx, ContentAlignment).
using System.Drawing;

namespace OpenNETCF.Drawing
{
	public enum ContentAlignment
	{
		MiddleCenter = (int)System.Drawing.ContentAlignment.MiddleCenter,
	}

	/// <summary>A font description with a drawing angle in degrees; the drawing code makes the Font from it.</summary>
	public class FontEx
	{
		public readonly string Name;
		public readonly float Size;
		public readonly FontStyle Style;
		public float Angle;

		public FontEx(string name, float size, FontStyle style)
		{
			Name = name;
			Size = size;
			Style = style;
		}

		public void Dispose()
		{
		}
	}
}
