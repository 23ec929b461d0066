// Written for the build: the colours of the VS.NET-style controls that the label designer's tool
// buttons take on while the mouse is over them or they are pressed, mixed from the system colours.
using System.Drawing;

namespace Teltavik.Slp.UI.WinControls
{
	public static class ColorUtil
	{
		/// <summary>A light tint of the highlight colour: a button under the mouse.</summary>
		public static Color VSNetSelectionColor
		{
			get { return Mix(SystemColors.Highlight, SystemColors.Window, 0.3f); }
		}

		/// <summary>A stronger tint of the highlight colour: a pressed (checked) button.</summary>
		public static Color VSNetPressedColor
		{
			get { return Mix(SystemColors.Highlight, SystemColors.Window, 0.5f); }
		}

		private static Color Mix(Color front, Color back, float fFront)
		{
			return Color.FromArgb(
				(int)(front.R * fFront + back.R * (1 - fFront)),
				(int)(front.G * fFront + back.G * (1 - fFront)),
				(int)(front.B * fFront + back.B * (1 - fFront)));
		}
	}
}
