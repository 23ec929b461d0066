using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	/// <summary>
	/// CollectionEditor to work with ActiveReports Toolbox's collections (Tools member).
	/// </summary>
	public partial class ToolsTypeEditor : CollectionEditor
	{
		/// <summary>
		/// Editor constructor
		/// </summary>
		public ToolsTypeEditor(System.Type type)
			: base(type)
		{
			// Only these two tool kinds are offered when the user adds an entry in the collection
			// editor.
			types = new System.Type[]{
				typeof(Button),
				typeof(LinkButton)
			};
		}

		/// <summary>
		/// CollectionEditor method override.
		/// Forces CollectionEditor to create collection items with types in types field.
		/// </summary>
		/// <returns>Array of two types</returns>
		protected override System.Type[] CreateNewItemTypes()
		{
			return types;
		}

		/// <summary>
		/// Overrides CreateInstance method. Called by CollectionEditor to create new collection item.
		/// </summary>
		protected override object CreateInstance(System.Type type)
		{
			return base.CreateInstance(type);
		}

		/// <summary>
		/// Gets the editor style used by the EditValue method.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <returns>A UITypeEditorEditStyle value that indicates the style of editor used by EditValue. 
		/// If the UITypeEditor does not support this method, then GetEditStyle will return UITypeEditorEditStyle.None.
		/// </returns>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null)
			{
				// A modal editor is used only when an instance is being edited; otherwise the base
				// class decides the style.
				if (context.Instance != null)
					return UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}

	}
}
