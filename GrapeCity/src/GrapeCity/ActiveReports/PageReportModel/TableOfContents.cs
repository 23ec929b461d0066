using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a design of the TableOfContents for a report.
	/// </summary>
	[LocalizedDisplayName("TocDisplayName")]
	[ToolboxItem(false)]
	public sealed class TableOfContents : ReportItem
	{
		private Length _fixedHeight;

		/// <summary>
		/// A new table of contents always starts with one level named "Level1". Levels is read-only
		/// as a property, but the list itself can be changed.
		/// </summary>
		private readonly List<TableOfContentsLevel> _levels = new List<TableOfContentsLevel>
		{
			new TableOfContentsLevel {Name = "Level1"}
		};

		/// <summary>
		/// Class constructor.
		/// </summary>
		public TableOfContents()
		{
			// These match the constants in Defaults, so DefaultValue-based serialization treats a
			// fresh instance as unchanged.
			PageBreakAtStart = false;
			PageBreakAtEnd = false;
			NewPage = Defaults.NewPage;
		}

		/// <inheritdoc />
		public IList<TableOfContentsLevel> Levels
		{
			get { return _levels; }
		}

		/// <inheritdoc />
		[DefaultValue(Defaults.PageBreakAtStart)]
		public bool PageBreakAtStart { get; set; }

		/// <inheritdoc />
		[DefaultValue(Defaults.PageBreakAtEnd)]
		public bool PageBreakAtEnd { get; set; }

		/// <inheritdoc />
		public StartNewPage NewPage { get; set; }

		/// <inheritdoc />
		public string OverflowName { get; set; }

		/// <inheritdoc />
		public Length FixedHeight
		{
			get { return _fixedHeight; }
			set
			{
				// The length is validated before it is stored, so a rejected value leaves the
				// previous height in place.
				ReportValidator.ValidateLength(value);
				_fixedHeight = value;
			}
		}

		/// <summary>
		/// Default values
		/// </summary>
		public static class Defaults
		{
			/// <summary>
			/// Specifies the maximum level of headings that appear in the table of contents.
			/// </summary>
			public const string MaxLevel = "0";

			/// <summary>
			/// Specifies whether or not the page should break before the table of contents is created.
			/// </summary>
			public const bool PageBreakAtStart = false;

			/// <summary>
			/// Specifies whether or not the page should break after the table of contents is created.
			/// </summary>
			public const bool PageBreakAtEnd = false;

			/// <summary>
			/// Specifies how a new page should start, if such exists, when a heading is encountered, if one does occur.
			/// </summary>
			public const StartNewPage NewPage = StartNewPage.Next;
		}
	}

	/// <summary>
	/// Describes how one heading depth of the table of contents is named and styled.
	/// </summary>
	public sealed class TableOfContentsLevel
	{
		/// <summary>
		/// Class constructor.
		/// </summary>
		public TableOfContentsLevel()
		{
			// Style starts non-null so callers can set style values without creating one first.
			Style = new Style();
		}

		/// <summary>
		/// A unique name that defines this level.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The name of the dataelement to evaluate on an item. For text boxes, the name of the dataelement on the text box is used by default.
		/// </summary>
		public string DataElementName { get; set; }

		/// <summary>
		/// The style that will be applied to a specific level.
		/// </summary>
		public Style Style { get; set; }

		public static class Defaults
		{
			/// <summary>
			/// The default label is the document map label and page number separated by a tab
			/// character (Chr(9)).
			/// </summary>
			public const string Label = "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber";
			public const string LeadingChar = "";
			public const string TextIndent = "0.5in";
		}
	}
}
