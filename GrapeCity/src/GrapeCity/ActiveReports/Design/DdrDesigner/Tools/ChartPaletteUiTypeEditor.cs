/*
 * A property-grid drop-down editor for picking a chart palette by name. EditValue fills a list
 * with the names of the available palettes and shows it through the editor service's drop-down.
 * Theme palettes are left out unless the context supplies a non-empty theme. The chosen name is
 * turned back into the property's type through its converter.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class ChartPaletteUiTypeEditor : System.Drawing.Design.UITypeEditor
	{
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a context, a provider or an editor service there is nothing to host the
			// drop-down, so the base editor's result is returned.
			if (context == null || provider == null)
			{
				return base.EditValue(context, provider, value);
			}

			var srv = provider.GetService<IWindowsFormsEditorService>();
			if (srv == null)
			{
				return base.EditValue(context, provider, value);
			}

			var converter = context.PropertyDescriptor.Converter;
			// The theme manager is passed to the list only when the editor service belongs to the
			// system property grid; otherwise the list gets null.
			var themeManager = DesignerServiceHelper.IsSystemPropertyGridView(srv) ? (provider.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)) as GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)?.ThemeManager : null;

			var list = new ListBoxEx(provider, themeManager)
			{
				BorderStyle = System.Windows.Forms.BorderStyle.None,
				DrawMode = System.Windows.Forms.DrawMode.Normal
			};
			list.Click += (s, e) =>
			{
				// A click that selects nothing leaves SelectedIndex at -1, so the drop-down stays
				// open.
				if (((ListBoxEx)s).SelectedIndex >= 0)
				{
					srv.CloseDropDown();
				}
			};

			var theme = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ITheme), context) as ITheme;
			var themePaletteVisible = theme != null && theme.Theme != null && !theme.Theme.IsEmpty;
			var availablePalettes = ChartPaletteHelper.GetAvailablePalettes();
			// Palettes of Theme type are listed only when a theme with non-empty content is found
			// through the context.
			var names = availablePalettes.Where(cp => cp.Type != ChartPaletteType.Theme || themePaletteVisible)
										 .Select(cp => cp.Name).ToArray();
			list.Items.AddRange(names);
			list.Height = list.PreferredHeight;

			if (value != null)
			{
				list.SelectedItem = availablePalettes.FirstOrDefault(cp => (object)cp.Key == value).Name;
			}

			srv.DropDownControl(list);
			// If the drop-down is dismissed without a selection, the original value is returned
			// unchanged.
			if (list.SelectedIndex < 0)
			{
				return value;
			}

			// This index matches names because the list items were added from names in the same
			// order.
			var selectedName = names[list.SelectedIndex];
			// With no converter on the property, the plain name string becomes the new value.
			if (converter == null)
			{
				return selectedName;
			}

			return converter.ConvertFromString(context, selectedName);
		}
	}
}
