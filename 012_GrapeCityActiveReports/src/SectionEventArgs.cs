using System;
namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Event arguments for Section events
	/// </summary>
	public class SectionEventArgs : EventArgs
	{
		#region ~~~~~~~ Private fields ~~~~~~~
		private readonly SectionReportModel.Section _section;
		/// <summary>
		/// -1 when the single-argument constructor is used, meaning the position is unknown;
		/// callers should check for it before using the value as an index.
		/// </summary>
		private readonly int _sectionIndex;
		#endregion
		#region ~~~~~~~ Constructors ~~~~~~~
		/// <summary>
		/// Constructor SectionEventArgs
		/// </summary>
		/// <param name="section">Section</param>
		public SectionEventArgs(SectionReportModel.Section section) : this(section, -1)
		{ }
		/// <summary>
		/// Constructor SectionEventArgs
		/// </summary>
		/// <param name="section">Section</param>
		/// <param name="sectionIndex">Section index</param>
		public SectionEventArgs(SectionReportModel.Section section, int sectionIndex)
		{
			// Not checked for null; handlers receive whatever the raiser passed.
			_section = section;
			// Stored as given with no range check, so any negative value, not only -1, can reach
			// handlers.
			_sectionIndex = sectionIndex;
		}
		#endregion
		#region Public properties
		/// <summary>
		/// Gets the active section.
		/// </summary>
		public SectionReportModel.Section Section => _section;

		/// <summary>
		/// Gets the section index.
		/// </summary>
		public int SectionIndex => _sectionIndex;
		#endregion
	}
}
