using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DesignerActionItem = global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
	/// <summary>
	/// Represents a header in the light bulb user interface or Properties window.
	/// </summary>
	[
	EditorBrowsable(EditorBrowsableState.Never),
	]
	internal class CategorizedActionItem : DesignerActionItem 
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CategorizedActionItem" /> class using the specified display name and category.
		/// </summary>
		/// <param name="displayName">The header name.</param>
		/// <param name="category">The category of this header item.</param>
		public CategorizedActionItem(string displayName, string category) : base(displayName, category, null) 
		{
		}
	}
}
