/*
 * Defines five icons, each an Icon filled with pairs of a pixel size and a lambda that reads the
 * matching GroupEditorResources property only when invoked. Each one registers 16, 24 and 32
 * pixels and has no 48 entry.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using Icon = GrapeCity.ActiveReports.Design.Win.Internal.Icon;

namespace GrapeCity.ActiveReports.Design.Resources
{
	/// <summary>
	/// These fields are public static but not readonly, so any code that can see this internal
	/// class can assign a different Icon after static initialization has built these.
	/// </summary>
	internal class GroupEditorIcons
	{
		/// <summary>
		/// Sets nothing: instances hold no data, and the icons are reached through the class name.
		/// </summary>
		public GroupEditorIcons(){}
		/// <summary>
		/// Icon: RowGroup
		/// </summary>
		public static Icon RowGroup = new Icon()
		{
			{ 16, () => GroupEditorResources.RowGroup_16px },
			{ 24, () => GroupEditorResources.RowGroup_24px },
			{ 32, () => GroupEditorResources.RowGroup_32px },
		};
		/// <summary>
		/// Icon: ColGroup
		/// </summary>
		public static Icon ColGroup = new Icon()
		{
			{ 16, () => GroupEditorResources.ColGroup_16px },
			{ 24, () => GroupEditorResources.ColGroup_24px },
			{ 32, () => GroupEditorResources.ColGroup_32px },
		};
		/// <summary>
		/// Icon: Group
		/// </summary>
		public static Icon Group = new Icon()
		{
			{ 16, () => GroupEditorResources.Group_16px },
			{ 24, () => GroupEditorResources.Group_24px },
			{ 32, () => GroupEditorResources.Group_32px },
		};
		/// <summary>
		/// Icon: HorizontalMode
		/// </summary>
		public static Icon HorizontalMode = new Icon()
		{
			{ 16, () => GroupEditorResources.HorizontalMode_16px },
			{ 24, () => GroupEditorResources.HorizontalMode_24px },
			{ 32, () => GroupEditorResources.HorizontalMode_32px },
		};
		/// <summary>
		/// Icon: VerticalMode
		/// </summary>
		public static Icon VerticalMode = new Icon()
		{
			{ 16, () => GroupEditorResources.VerticalMode_16px },
			{ 24, () => GroupEditorResources.VerticalMode_24px },
			{ 32, () => GroupEditorResources.VerticalMode_32px },
		};
	}
}
