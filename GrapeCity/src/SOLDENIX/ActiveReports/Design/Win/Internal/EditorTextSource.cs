using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The designer's name for the code editor's text source (the section script editor's and the
	/// page code editor's text).
	/// </summary>
	internal class EditorTextSource : VelneNo.Editor.TextSource.TextSource
	{
		public EditorTextSource() { }

		public EditorTextSource(IContainer container) : base(container) { }
	}
}
