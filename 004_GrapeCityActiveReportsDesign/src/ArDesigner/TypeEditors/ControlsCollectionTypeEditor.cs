using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.SectionReportModel;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Offers a fixed list of section control types and, once a designer host is found, creates and
	/// destroys items through it so they become sited designer components.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class ControlsCollectionTypeEditor : CollectionEditor
	{
		private Section _section;
		private IDesignerHost _host;
		private readonly Type[] _controlTypes = new[] {
			typeof (Label),
			typeof (TextBox),
			typeof (CheckBox),
			typeof (Picture),
			typeof (RichTextBox),
			typeof (Shape),
			typeof (Barcode),
			typeof (ChartControl),
			typeof (CustomControl),
			typeof (Line),
			typeof (OleObject),
			typeof (PageBreak),
			typeof (ReportInfo)
		};

		/// <summary>
		/// initialize new instance of the class
		/// </summary>
		public ControlsCollectionTypeEditor() : base(typeof(ControlCollection))
		{ }

		/// <summary>
		/// initialize new instance of the class
		/// </summary>
		/// <param name="type">type of editing collection</param>
		public ControlsCollectionTypeEditor(Type type) : base(type)
		{ }

		/// <summary>
		/// Returns list of used types in collection
		/// </summary>
		protected override Type[] CreateNewItemTypes()
		{
			return _controlTypes;
		}

		/// <summary>
		/// Create new instance of editing type
		/// </summary>
		/// <param name="type">Type should be created</param>
		protected override object CreateInstance(Type type)
		{
			// _host is only set by GetEditStyle; without a host the item is a plain instance that
			// no designer knows about.
			if (_host == null)
			{
				return base.CreateInstance(type);
			}
			return _host.CreateComponent(type);
		}

		/// <summary>
		/// Destroy editting type instance
		/// </summary>
		protected override void DestroyInstance(object instance)
		{
			if (_host == null)
			{
				base.DestroyInstance(instance);
				return;
			}
			// A non-component instance becomes null here and is handed to the host as such.
			_host.DestroyComponent(instance as System.ComponentModel.IComponent);
		}

		/// <summary>
		/// Collects edit style for type editor
		/// needs to adirect _section and _host
		/// </summary>
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			// The property grid calls GetEditStyle before EditValue, so the section and host are
			// captured here for CreateInstance and DestroyInstance.
			_section = context?.Instance as Section;
			if (_section != null)
			{
				var component = (System.ComponentModel.IComponent)_section;
				if (component != null && component.Site != null)
				{
					_host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				}
			}
			// A modal dialog is offered only when there is an object being edited.
			if (context != null && context.Instance != null)
			{
				return System.Drawing.Design.UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}
	}

}
