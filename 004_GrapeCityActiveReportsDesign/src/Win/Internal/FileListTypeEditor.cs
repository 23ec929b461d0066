/*
 * Drop-down editor that lists report resource files by name, followed by a Browse entry. EditValue
 * collects the files through GetFiles and shows them with ShowDropBox. It then returns the picked
 * name, opens a file dialog for Browse, or keeps the old value when nothing was picked. The
 * extension and dialog texts come from the options returned by GetOptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract partial class FileListTypeEditor : UITypeEditor
	{
		#region overrides

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null)
				return base.EditValue(null, provider, value);

			var options = GetOptions(context);

			List<string> items = new List<string>();
			// The extension gets a leading dot, so rdlx becomes .rdlx, and only the file-name part
			// of each resource path is listed.
			items.AddRange(GetFiles(context, "." + options.DropDownFilesExtension).Select(Path.GetFileName));
			items.Add(CommonResources.FileTypeEditor_Browse);

			var itemsArray = items.Cast<object>().ToArray();
			var listBox = ShowDropBox(provider, itemsArray);

			// Browse is always added last, so the last index means Browse; with no files it sits
			// at index 0.
			if (listBox.SelectedIndex == (itemsArray.Length - 1))
			{
				return ShowOpenFileDialog(options, value);
			}

			// SelectedIndex is -1 when the drop-down closed without a pick, and the current value
			// is then kept.
			if (listBox.SelectedIndex < 0 || listBox.SelectedIndex >= listBox.Items.Count)
				return value;

			return listBox.SelectedItem;
		}

		#endregion

		private IEnumerable<string> GetFiles(ITypeDescriptorContext context, string filter)
		{
			var resourceProvider = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context)
				as IReportResourceProvider;

			// Without a resource provider or a locator there is nothing to search, so the list
			// holds only Browse.
			if (resourceProvider == null)
				return new string[0];

			var locator = DesignerHelper.GetServiceFromTypeDescriptorContext(typeof(ResourceLocator), context) as ResourceLocator;
			if (locator == null)
				return new string[0];

			var baseUri = locator.BaseUri;
			return resourceProvider.GetResources(baseUri, new[] { filter }).OfType<IReportResource>().Select(f => f.Path);
		}

		private ListBoxEx ShowDropBox(IServiceProvider provider, object[] items)
		{
			IWindowsFormsEditorService winFormsEditorService = provider.GetService<IWindowsFormsEditorService>();

			ListBoxEx listBox = new ListBoxEx(provider, null);

			listBox.BorderStyle = BorderStyle.None;
			listBox.DrawMode = DrawMode.Normal;
			// The height covers at most MaxDisplayListBoxItems rows, so three items give three
			// rows.
			listBox.Height = Math.Min(MaxDisplayListBoxItems, items.Length) * listBox.ItemHeight;

			listBox.Items.AddRange(items);

			// A click closes the drop-down only once an item is selected. DropDownControl returns
			// after closing, so the list box carries the selection.
			listBox.Click += (c, e) =>
							 {
								 if (listBox.SelectedIndex >= 0)
								 {
									 winFormsEditorService.CloseDropDown();
								 }
							 };

			winFormsEditorService.DropDownControl(listBox);
			return listBox;
		}

		private static object ShowOpenFileDialog(FileEditorOptions options, object value)
		{
			var filename = value as string;
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				// Only an absolute file URI becomes the dialog's starting file name; other values
				// leave it blank.
				if (Uri.TryCreate(filename, UriKind.Absolute, out var uri) && uri.IsFile)
				{
					dlg.FileName = !string.IsNullOrEmpty(filename) ? filename : string.Empty;
				}

				dlg.Title = options.OpenDialogTitle;
				dlg.Filter = options.OpenDialogFilter;

				// On cancel the old value is returned.
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					value = dlg.FileName;
				}
			}

			return value;
		}
	}
}
