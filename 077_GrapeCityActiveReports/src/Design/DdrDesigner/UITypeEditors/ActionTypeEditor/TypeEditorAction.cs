/*
 * Abstract base for a named action that edits a property value: subclasses implement EditValue,
 * and the constructor sets Name once.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class TypeEditorAction
	{
		public abstract object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);

		public string Name { get; private set; }

		/// <summary>
		/// Protected constructor
		/// </summary>
		/// <param name="name">define action name</param>
		protected TypeEditorAction(string name)
		{
			this.Name = name;
		}
	}
}
