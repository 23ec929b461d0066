using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// Drop-down editor of the designer toolbar's style button: the choices are the names of the
	/// styles in the style sheet of the section report being designed.
	/// </summary>
	internal sealed class StyleNameEditor : BaseFontEditor
	{
		private object[] _styleNames = new object[0];

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The button hands itself in as the provider and passes lookups on to the designer host.
			var report = (provider?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as SectionReport;
			_styleNames = report == null
				? new object[0]
				: report.StyleSheet.Cast<SectionReportModel.Style>().Select(s => (object)s.Name).ToArray();
			return base.EditValue(context, provider, value);
		}

		protected override object[] DropDownObjects => _styleNames;
	}
}
