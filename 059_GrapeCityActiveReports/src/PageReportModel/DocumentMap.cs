/*
 * Describes the document map settings: which source feeds the map, how labels are numbered, and a
 * list of per-level settings. IsDefault is true only when there are no levels and both enums hold
 * their default values, All and None. The nested Defaults class repeats those values as constants.
 * Each level starts with Decimal numbering, not the None that the map itself uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	#region Public Classes

	public sealed class DocumentMap
	{
		[DefaultValue(DocumentMapSource.All)]
		public DocumentMapSource Source { get; set; }

		public List<DocumentMapLevel> Levels { get; } = new List<DocumentMapLevel>();
		
		[DefaultValue(NumberingStyle.None)]
		public NumberingStyle NumberingStyle { get; set; }

		public bool IsDefault()
		{
			return Levels.Count == 0 && Source == DocumentMapSource.All && NumberingStyle == NumberingStyle.None;
		}

		public DocumentMap()
		{
			// Replaces the list created by the property initializer, so each instance starts with
			// one fresh, empty list.
			Levels = new List<DocumentMapLevel>();
			Source = DocumentMapSource.All;
			NumberingStyle = NumberingStyle.None;
		}

		#region DefaultValues

		/// <summary>
		/// These constants match the DefaultValue attributes on the properties above.
		/// </summary>
		public static class Defaults
		{
			public const DocumentMapSource Source = DocumentMapSource.All;
			public const NumberingStyle NumberingStyle = NumberingStyle.None;
			public const NumberingStyle LabelsNumberingStyle = NumberingStyle.None;

		}

		#endregion
	}

	public sealed class DocumentMapLevel
	{
		[DefaultValue(NumberingStyle.Decimal)]
		public NumberingStyle NumberingStyle { get; set; }

		public DocumentMapLevel()
		{
			NumberingStyle = NumberingStyle.Decimal;
		}
	}

	#endregion
}
