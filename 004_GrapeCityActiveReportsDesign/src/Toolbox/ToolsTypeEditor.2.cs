/*
 * A collection editor whose add list offers only Button and LinkButton items, and which opens as a
 * modal dialog whenever the context has an instance.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ToolsTypeEditor : CollectionEditor
	{
		private Type[] types;

		public ToolsTypeEditor(Type type)
			: base(type)
		{
			// CreateNewItemTypes returns this array as is.
			types = new Type[] { typeof(Button), typeof(LinkButton) };
		}

		protected override Type[] CreateNewItemTypes()
		{
			return types;
		}

		protected override object CreateInstance(Type type)
		{
			return base.CreateInstance(type);
		}

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// With no context or no instance, the edit style falls back to the base editor's
			// choice.
			if (context != null)
				if (context.Instance != null)
					return System.Drawing.Design.UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}
	}
}
