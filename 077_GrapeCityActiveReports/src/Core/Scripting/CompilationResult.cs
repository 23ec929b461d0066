/*
 * One compiler message copied from a CodeDom CompilerError: its severity, its text, and the line
 * and column the compiler reported.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct CompilationResult
	{
		public Severity Severity { get; set; }

		public string Message { get; set; }

		public int LineNumber { get; set; }

		public int CharacterNumber { get; set; }
	}
}
