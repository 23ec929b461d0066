namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor
{
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using System.ComponentModel.Design.Serialization;

	/// <summary>
	/// <see cref="UITypeEditor"/> for selecting colors.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ColorTypeEditorWithTransparent : ColorTypeEditor
	{
		/// <summary>
		/// Constructor. Initializes the <see cref="ColorTypeEditorWithTransparent"/>
		/// </summary>
		public ColorTypeEditorWithTransparent() : base(true)
		{
		}
	}
}
