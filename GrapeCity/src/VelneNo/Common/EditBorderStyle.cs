using System;

namespace VelneNo.Common
{
	/// <summary>
	/// Defines the types of borders that can be applied to the edit area.
	/// </summary>
	internal enum EditBorderStyle
	{
		/// <summary>No border.</summary>
		None,
		/// <summary>
		///                 Simple border, not affected by theming.
		///             </summary>
		Fixed3D,
        /// <summary>Single border.</summary>
		FixedSingle,
        /// <summary>
        ///                 Border depends on windows theme.
        ///             </summary>
		System
	}
}
