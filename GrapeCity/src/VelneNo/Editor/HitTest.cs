using System;

namespace VelneNo.Editor
{
	/// <summary>
	///             Perform various hit testings that can be used to provide information about elements in the control's client area.
	/// </summary>
	[Flags]
	internal enum HitTest
	{
		/// <summary>Nothing hit.</summary>
		None = 0x0,
        /// <summary>Position is above the view part.</summary>
		Above = 0x1,
        /// <summary>Position is below the view part.</summary>
		Below = 0x2,
        /// <summary>Position is in the left edit part.</summary>
		Left = 0x4,
        /// <summary>Position is in the right edit part.</summary>
		Right = 0x8,
        /// <summary>Position is in the text.</summary>
		Text = 0x10,
        /// <summary>Position is in the selection.</summary>
		Selection = 0x20,
        /// <summary>Position is beyond the last character on the same row.</summary>
		BeyondEol = 0x40,
        /// <summary>Position is beyond the last character in the block.</summary>
		BeyondEof = 0x80,
        /// <summary>Position is in the left edit part.</summary>
		Gutter = 0x100,
        /// <summary>Position is on the user-defined margins.</summary>
		Margin = 0x200,
        /// <summary>Position is on the image on the left edit part.</summary>
		GutterImage = 0x400,
        /// <summary>Position is on the bookmark.</summary>
		BookMark = 0x800,
        /// <summary>Position is on the outlining area.</summary>
		OutlineArea = 0x1000,
        /// <summary>Position is on the outlining image.</summary>
		OutlineImage = 0x2000,
        /// <summary>Position is on the outlining button.</summary>
		OutlineButton = 0x4000,
        /// <summary>Position is on the line modificator.</summary>
		LineModificator = 0x8000,
        /// <summary>Position is in the line number.</summary>
		LineNumber = 0x10000,
        /// <summary>Position is in the hyper text section.</summary>
		HyperText = 0x20000,
        /// <summary>Position is in the page area.</summary>
		Page = 0x40000,
        /// <summary>Position is in the page white space. Valid for multipage control.</summary>
		PageWhiteSpace = 0x80000
	}
}
