using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Represents a method for a collection data that can have a fixedsize glyph.
	/// </summary>
	#pragma warning disable CS3011
	[CLSCompliant(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	#pragma warning restore CS3011
	public interface IFixedSizeDesigner
	{
		/// <summary>
		/// Gets the glyph.
		/// </summary>
		FixedSizeGlyph FixedSizeGlyph { get; }

		/// <summary>
		/// A DesignPoint, the location type used across the item designer interfaces.
		/// </summary>
		DesignPoint CurrentLocation { get; }
	}
}
