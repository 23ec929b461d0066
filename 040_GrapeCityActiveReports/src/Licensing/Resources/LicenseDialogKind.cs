using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Licensing.Resources
{
	/// <summary>
	/// Specifies whether the  license dialog is for info, warning or error type, so that the icon and color can be displayed accordingly.
	/// </summary>
	///<remarks>When making changes to enum here, the same should be done in the VSPackage Project to avoid exceptions</remarks>
	enum LicenseDialogKind
	{
		/// <summary>
		///Used to show information and default licensing messages.
		/// </summary>
		Info,
		/// <summary>
		/// Used to provide warnings if the copyright dates and versions mismatch.
		/// </summary>
		Warning,
		/// <summary>
		/// Used to show error messages during license validation/verification.
		/// </summary>
		Error
	}
}
