using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using ChartPaletteHelper = global::GrapeCity.ActiveReports.Rendering.Tools.ChartPaletteHelper;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class ChartPaletteUiTypeEditor : UITypeEditor
	{
		#region Overrides of UITypeEditor
		/// Gets the editor style used by the <see cref="M:System.Drawing.Design.UITypeEditor.EditValue" /> method.
		/// The return value is the UITypeEditorEditStyle indicated for the editor.
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.DropDown;

		/// Edits the specified object's value using the editor style indicated by <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle" />.
		/// The new value of the object. If the value of the object has not changed, this should return the same object it was passed.
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that can be used to gain additional context information.</param>
		/// <param name="provider">An <see cref="T:System.IServiceProvider" /> that this editor can use to obtain services.</param>
		/// <param name="value">The object to edit.</param>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a context, a provider or an editor service no drop-down can be shown, so the
			// base behaviour is used.
			if (context == null || provider == null)
				return base.EditValue(context, provider, value);
			var svc = provider.GetService<IWindowsFormsEditorService>();
			if (svc == null)
				return base.EditValue(context, provider, value);

			var converter = context.PropertyDescriptor.Converter;
			// Themed colours are applied only when the drop-down belongs to the system property
			// grid view.
			var themeManager = svc.IsSystemPropertyGridView() ? (provider.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager : null;
			var lb = new ListBoxEx(provider, themeManager)
			{
				BorderStyle = BorderStyle.None,
				DrawMode = DrawMode.Normal,
			};
			// A click closes the drop-down only once an item is selected, so clicking empty space
			// leaves it open.
			lb.Click += delegate
			{
				if (lb.SelectedIndex >= 0)
					svc.CloseDropDown();
			};
			var theme = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(ITheme), context) as ITheme;
			// Theme palettes are listed only when a theme with a non-empty Theme is available from
			// the context.
			var themePaletteVisible = theme is not null && theme.Theme is not null && !theme.Theme.IsEmpty;
			var palettes = ChartPaletteHelper.GetAvailablePalettes();
			var items = palettes.Where(n => n.Type != ChartPaletteType.Theme || themePaletteVisible).Select(p => (object)p.Name).ToArray();
			lb.Items.AddRange(items);
			lb.Height = lb.PreferredHeight;
			// The current value is matched on palette Key but selected by Name; with no match the
			// selection is cleared and nothing is preselected.
			if (value is not null) lb.SelectedItem = palettes.FirstOrDefault(q => Equals(q.Key, value))?.Name;
			svc.DropDownControl(lb);
			// Closing with nothing selected keeps the original value.
			if (lb.SelectedIndex < 0)
				return value;
			// The selected index matches the filtered items array, not the full palette list,
			// because the list box was filled from that array.
			var selectedValue = (string)items[lb.SelectedIndex];
			// The name goes through the property's converter when there is one; otherwise the name
			// string itself is returned.
			return converter == null ? selectedValue : converter.ConvertFromString(context, selectedValue);
		}
		#endregion
	}
}
