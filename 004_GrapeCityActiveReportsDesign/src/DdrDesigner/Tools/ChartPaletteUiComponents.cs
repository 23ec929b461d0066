/*
 * Shows and edits a chart palette property by display name while the stored value is the palette
 * key. The type converter maps names to keys and back using a palette list it fetches once. The
 * editor builds a drop-down of palette names, preselects the current key's name, and passes the
 * chosen name through the property's converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	internal class ChartPaletteTypeConverter : TypeConverter
	{
		private static ChartPaletteInfo[] _palettes;

		/// <summary>
		/// Filled on first use and then reused for every later conversion, while the editor below
		/// fetches its own list on each edit.
		/// </summary>
		private static IEnumerable<ChartPaletteInfo> Palettes => _palettes ??=
			ChartPaletteHelper.GetAvailablePalettes();

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var strValue = value as string;
			var palette = Palettes.FirstOrDefault(p => p.Name == strValue);
			// An unmatched name leaves Key null, so the name is rejected with a message that
			// quotes the original value.
			if (palette.Key == null)
			{
				throw new ArgumentException(String.Format(Resources.ChartAppearanceSmartPanel.ChartAppearancePaletteNotFound, value));
			}

			return palette.Key;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			var strValue = value as string;
			if (destinationType == typeof(string))
			{
				// Maps a key to its display name; when no palette has this key, the incoming value
				// is returned unchanged.
				return Palettes.FirstOrDefault(p => p.Key == strValue).Name ?? value;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	internal class ChartPaletteUiTypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
		{
			if (context == null || provider == null)
			{
				return base.EditValue(context, provider, value);
			}

			// Without the Windows Forms editor service no drop-down can be shown, so the base
			// editor handles the value.
			if (provider.GetService<IWindowsFormsEditorService>() is not { } editorService)
			{
				return base.EditValue(context, provider, value);
			}

			var converter = context.PropertyDescriptor.Converter;
			// Only when the editor service belongs to the system property grid is the package
			// theme manager looked up; otherwise the list box gets null.
			var isUnderVS = DesignContextHelpers.IsSystemPropertyGridView(editorService);

			var themeManager = isUnderVS
				? (provider.GetService(typeof(ArDesigner.IPackageService)) as ArDesigner.IPackageService)?.ThemeManager
				: null;
			var listBox = new ListBoxEx(provider, themeManager)
				{
					BorderStyle = BorderStyle.None,
					DrawMode = DrawMode.Normal,
				};
			// Closing only on an actual selection stops a click on empty space from dismissing the
			// list without a choice.
			listBox.Click += (sender, args) =>
			{
				if (((ListBoxEx)sender).SelectedIndex >= 0)
				{
					editorService.CloseDropDown();
				}
			};

			var theme = (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ITheme), context) as ITheme)?.Theme;
			// Theme palettes are listed only when a non-empty theme is reachable from the context.
			var themePaletteVisible = theme is { IsEmpty: false };
			var availablePalettes = ChartPaletteHelper.GetAvailablePalettes();
			var itemsToAdd = availablePalettes
				.Where(p => p.Type != ChartPaletteType.Theme || themePaletteVisible)
				.Select(p => p.Name)
				.ToArray();
			listBox.Items.AddRange(itemsToAdd);
			listBox.Height = listBox.PreferredHeight;

			if (value is not null)
			{
				listBox.SelectedItem = availablePalettes.FirstOrDefault(p => p.Key == value as string).Name;
			}

			editorService.DropDownControl(listBox);

			// DropDownControl returns once the list closes; with no selection the value stays as
			// it was.
			if (listBox.SelectedIndex < 0)
			{
				return value;
			}

			// itemsToAdd and the list items share order, so the list index picks the name
			// directly.
			var selected = itemsToAdd[listBox.SelectedIndex];

			return converter is null
				? selected
				: converter.ConvertFromString(context, selected);
		}
	}
}
