using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// ControlsCollectionTypeEditor<see cref="T:GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.ControlsCollectionTypeEditor" /> class.
	///provides controls addition capabilites in the section
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ControlsCollectionTypeEditor : CollectionEditor
	{
		private Section _section;
		private IDesignerHost _host;
		/// <summary>
		/// These are the types offered when a new item is added. The editor creates them in this
		/// order.
		/// </summary>
		private readonly Type[] _controlTypes = {
			typeof(Label),
			typeof(TextBox),
			typeof(CheckBox),
			typeof(Picture),
			typeof(RichTextBox),
			typeof(Shape),
			typeof(Barcode),
			typeof(ChartControl),
			typeof(CustomControl),
			typeof(Line),
			typeof(OleObject),
			typeof(PageBreak),
			typeof(ReportInfo)
		};


		/// <summary>
		/// This member overrides<see cref="M:System.ComponentModel.Design.CollectionEditor.#ctor( System.Type)" />.
		/// </summary>
		public ControlsCollectionTypeEditor()
			: base(typeof(ControlCollection))
		{
		}

		/// <summary>
		///  This member overrides<see cref="M:System.ComponentModel.Design.CollectionEditor.#ctor( System.Type)" />.
		/// </summary>
		/// <param name="type">The type of the collection to edit.</param>
		public ControlsCollectionTypeEditor(Type type)
			: base(type)
		{
		}

		/// <summary>
		///  The types of control which are to be created using <see cref="M:GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.ControlsCollectionTypeEditor.CreateNewItemTypes" /> method.
		/// </summary>
		protected override Type[] CreateNewItemTypes()
		{
			return _controlTypes;
		}

		/// <summary>
		///  This member overrides<see cref="M:System.ComponentModel.Design.CollectionEditor.CreateInstance(System.Type)" />.
		/// It creates instances of control class.
		/// </summary>
		/// <param name="type">The type of the control to create.</param>
		protected override object CreateInstance(Type type)
		{
			// With a designer host, new controls are created as designer components and sited in
			// the host's container. Without one, the base editor creates a plain instance.
			if (_host == null)
				return base.CreateInstance(type);
			return _host.CreateComponent(type);
		}

		/// <summary>
		/// This member override <see cref="M:System.ComponentModel.Design.CollectionEditor.DestroyInstance(System.Object)" />.
		/// It destroys instances of control class.
		/// </summary>
		/// <param name="instance">The control to destroy.</param>
		protected override void DestroyInstance(object instance)
		{
			// This mirrors CreateInstance, so a control created through the host is also removed
			// through it.
			if (_host == null)
				base.DestroyInstance(instance);
			else
				_host.DestroyComponent(instance as IComponent);
		}

		/// <summary>
		///  This method overrides<see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle( System.ComponentModel.ITypeDescriptorContext )" />.
		/// </summary>
		/// <param name="context">The context of the edited property.</param>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// The section and its host are captured here because CreateInstance and
			// DestroyInstance rely on them later. If the instance is not a sited Section, _host
			// keeps its earlier value, which may be null.
			_section = context?.Instance as Section;
			if (_section != null)
			{
				ISite site = (_section as IComponent).Site;
				if (site != null)
					_host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			}
			// The modal collection dialog is offered only when there is an instance to edit.
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.Modal;
			return base.GetEditStyle(context);
		}
	}
}
