using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win
{
	/// <summary>
	/// This class implements <see cref="Viewer.Win.FlagEnumUiEditor"/> for the designer
	/// by providing the designer's common resource manager.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class FlagEnumUiEditor : Viewer.Win.FlagEnumUiEditor
	{
		/// <summary>
		/// Supplies the designer's common resource manager to the base editor; it needs no other
		/// setup.
		/// </summary>
		public FlagEnumUiEditor() : base(CommonResources.ResourceManager) { }
	}
}
