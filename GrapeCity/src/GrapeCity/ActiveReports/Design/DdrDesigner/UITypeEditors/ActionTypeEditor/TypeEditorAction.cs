using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor
{
	/// <summary>
	/// A type editor action for <see cref="ActionDropDownTypeEditor"/>. <br />
	/// This class is immutable. It is thread safe.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class TypeEditorAction
	{
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeEditorAction"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		protected TypeEditorAction(string name)
		{
			// Name is the text shown in the drop-down list and is never changed after
			// construction.
			Name = name;
		}

		/// <summary>
		/// Edits the value
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="provider">The provider.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public abstract object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
	}
}
