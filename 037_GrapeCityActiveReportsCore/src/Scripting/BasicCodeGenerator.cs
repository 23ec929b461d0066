using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting.Wrappers;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum Language
	{
		CS,
		VB,
		// The section report's engine and code compiler name the two languages in full.
		CSharp = CS,
		VisualBasic = VB,
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum Severity
	{
		/// <summary>
		/// Members start at 1, so default(Severity), 0, names no member.
		/// </summary>
		Info = 1,
		Warning = 2,
		Error = 3,
	}
}
