/*
 * Edits a report section's controls collection in a modal dialog and offers a fixed list of report
 * control types to add. GetEditStyle runs before editing and captures the section being edited. If
 * that section is sited, it also takes the designer host from the site. CreateInstance and
 * DestroyInstance then route creation and removal through that host, so new controls become
 * designer components. When no host was found, they fall back to the base collection editor.
 */
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public sealed partial class ControlsCollectionTypeEditor : System.ComponentModel.Design.CollectionEditor
	{
		public ControlsCollectionTypeEditor(Type type) : base(type)
		{
			// CreateNewItemTypes returns this array unchanged, so its order is the order in which
			// new item types are offered.
			_controlTypes = new Type[]{
				typeof(GrapeCity.ActiveReports.SectionReportModel.Label),
				typeof(GrapeCity.ActiveReports.SectionReportModel.TextBox),
				typeof(GrapeCity.ActiveReports.SectionReportModel.CheckBox),
				typeof(GrapeCity.ActiveReports.SectionReportModel.Picture),
				typeof(GrapeCity.ActiveReports.SectionReportModel.RichTextBox),
				typeof(GrapeCity.ActiveReports.SectionReportModel.Shape),
				typeof(GrapeCity.ActiveReports.SectionReportModel.Barcode),
				typeof(GrapeCity.ActiveReports.SectionReportModel.ChartControl),
				typeof(GrapeCity.ActiveReports.SectionReportModel.CustomControl),
				typeof(GrapeCity.ActiveReports.SectionReportModel.Line),
				typeof(GrapeCity.ActiveReports.SectionReportModel.OleObject),
				typeof(GrapeCity.ActiveReports.SectionReportModel.PageBreak),
				typeof(GrapeCity.ActiveReports.SectionReportModel.ReportInfo),
            };
		}

		protected override Type[] CreateNewItemTypes()
		{
			return _controlTypes;
		}

		protected override object CreateInstance(Type type)
		{
			if (_host == null)
				return base.CreateInstance(type);
			return _host.CreateComponent(type);
		}

		protected override void DestroyInstance(object instance)
		{
			if (_host == null)
			{
				base.DestroyInstance(instance);
				return;
			}
			_host.DestroyComponent(instance as IComponent);
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// _section is reset on every call, so a context without a Section leaves it null.
			// _host, however, is overwritten only when a sited section is found, so otherwise it
			// keeps a host from an earlier call.
			_section = context != null ? context.Instance as GrapeCity.ActiveReports.SectionReportModel.Section : null;
			if(_section != null)
			{
				IComponent comp = _section as IComponent;
				if(comp != null)
				{
					if(comp.Site != null)
						_host = comp.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				}
			}
			// Any context that has an instance gets a modal dialog, whether or not that instance
			// is a section.
			if(context != null && context.Instance != null)
			{
				return System.Drawing.Design.UITypeEditorEditStyle.Modal;
			}

			return base.GetEditStyle(context);
		}
	}
}
