namespace VelneNo.Editor
{
	/// <summary>
	///             <para>
	///                 Defines available types of areas wherein border or margin lines are placed.
	///             </para>
	///         </summary>
	internal enum RulerUnits
	{
		/// <summary>Ruler is measured in milimeters.</summary>
		Milimeters,
        /// <summary>Ruler is measured in inches.</summary>
		Inches,
        /// <summary>Ruler is measured in pixels.</summary>
		Pixels,
        /// <summary>Ruler is measured in characters.</summary>
		Characters
	}
}
