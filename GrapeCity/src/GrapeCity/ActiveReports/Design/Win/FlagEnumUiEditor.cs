using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win {
	///<summary>
	///Provides a method of UI type editing for flag enum type.
	///</summary>
	public class FlagEnumUiEditor : GrapeCity.ActiveReports.Viewer.Win.FlagEnumUiEditor {

		///<summary>
		///Initializes a new instance of the <see cref="FlagEnumUiEditor"/> class.
		///</summary>
		public FlagEnumUiEditor() : base(GrapeCity.ActiveReports.Design.Resources.CommonResources.ResourceManager) {
		}

	}
}
