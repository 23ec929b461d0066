/*
 * Holds a named page size as a width and height pair, swaps the two sides to rotate it, and
 * reports landscape when width exceeds a non-zero height.
 */
using System.ComponentModel;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
	internal struct PageDesignSize
	{
		private string _name;

		public PageDesignSize(string name, Length width, Length height)
		{
			_name = name;
			Size = new DesignSize(width, height);
		}

		[Browsable(false)]
		public string Name
		{
			readonly get => _name;
			private set => _name = value;
		}

		public Length Width => Size.Width;

		public Length Height => Size.Height;

		[Browsable(false)]
		public DesignSize Size { get; }

		public override string ToString() => Name;

		/// <summary>
		/// Keeps the name and swaps the sides, so rotating twice gives back the original size.
		/// </summary>
		public PageDesignSize Rotate() => new(Name, Height, Width);

		/// <summary>
		/// A zero height is never landscape, even when the width is larger.
		/// </summary>
		public bool IsLandscape() => Width > Height && !Height.IsZero;
	}
}
