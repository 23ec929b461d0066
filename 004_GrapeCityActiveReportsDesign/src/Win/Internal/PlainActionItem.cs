using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents a header item with an optional category.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class PlainActionItem : CategorizedActionItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PlainActionItem" /> class using the specified display name.
		/// </summary>
		/// <param name="displayName">The name of the header.</param>
		public PlainActionItem(string displayName) : this(displayName, null) 
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="PlainActionItem" /> class using the specified display name and category.
		/// </summary>
		/// <param name="displayName">The name of the header.</param>
		/// <param name="category">The category that the <see cref="PlainActionItem" /> belongs to.</param>
		public PlainActionItem(string displayName, string category) : base(displayName, category) 
		{ }
	}
}
