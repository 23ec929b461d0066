namespace VelneNo.Common;

/// <summary>
///             Defines the themes used by the <see cref="T:VelneNo.Editor.GlyphMenu" /> class to display the control in Windows XP themes.
///         </summary>
internal enum XPThemeName
{
	/// <summary>No theme.</summary>
	None,
    /// <summary>Set theme to blue.</summary>
	Blue,
    /// <summary>Set theme to HomeStead.</summary>
	HomeStead,
    /// <summary>Set theme to silver.</summary>
	Metallic,
    /// <summary>Custom theme.</summary>
    Custom
}
