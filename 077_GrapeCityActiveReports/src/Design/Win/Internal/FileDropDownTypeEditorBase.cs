/*
 * Shows a drop-down of file names plus a final Browse entry. The names come from report resources
 * with the configured extension, found under the resource locator's base URI. Browse opens a file
 * dialog and returns the chosen path. Any other pick returns that bare file name. Closing with
 * nothing selected keeps the old value. Subclasses supply the dialog title, the filter and the
 * extension through GetOptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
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
    internal abstract class FileDropDownTypeEditorBase : UITypeEditor
    {
        /// <summary>
        /// DropDownFilesExtension is given without a dot, because EditValue prepends one.
        /// </summary>
        protected struct FileEditorOptions
        {
            public string OpenDialogTitle;
            public string OpenDialogFilter;
            public string DropDownFilesExtension;
        }

        protected const string TitleSuffix = "FileTypeEditor_OpenFileTitle";
        protected const string FilterSuffix = "FileTypeEditor_Filter";
        /// <summary>
        /// Caps the drop-down at 10 visible rows.
        /// </summary>
        private const int MaxDisplayListBoxItems = 10;

        protected abstract FileEditorOptions GetOptions(ITypeDescriptorContext context);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null)
            {
                return base.EditValue(null, provider, value);
            }
            var options = GetOptions(context);
            var items = new List<string>();
            // The extension gets a dot prefix, so "rdlx" becomes ".rdlx"; only the file name part
            // of each resource path is listed.
            items.AddRange(GetFiles(context, "." + options.DropDownFilesExtension).Select(System.IO.Path.GetFileName));
            // Browse is appended last, so its index is always the array length minus one; with no
            // files it is the only entry, at index 0.
            items.Add(CommonResources.FileTypeEditor_Browse);
            var itemsArray = items.Cast<object>().ToArray();
            var listBox = ShowDropBox(provider, itemsArray);
            // Browse is checked before the range test, since its index is a valid selection.
            if (listBox.SelectedIndex == itemsArray.Length - 1)
            {
                return ShowOpenFileDialog(options, value);
            }
            if (listBox.SelectedIndex < 0 || listBox.SelectedIndex >= listBox.Items.Count)
            {
                return value;
            }
            // The result is the listed file name string, not a full path.
            return listBox.SelectedItem;
        }

        private IEnumerable<string> GetFiles(ITypeDescriptorContext context, string extension)
        {
            // If the resource provider or the locator is missing, the list is empty and only
            // Browse is offered.
            var provider = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context) as IReportResourceProvider;
            if (provider == null)
                return new string[0];
            var locator = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(ResourceLocator), context) as ResourceLocator;
            if (locator == null)
                return new string[0];
            var baseUri = locator.BaseUri;
            // OfType keeps only IReportResource entries before their paths are taken.
            return provider.GetResources(baseUri, new[] { extension })
                .OfType<IReportResource>()
                .Select(item => item.Path);
        }

        private ListBoxEx ShowDropBox(IServiceProvider provider, object[] items)
        {
            // The same service shows the list and is captured by the Click handler to close it.
            var windowsFormsEditorService = provider.GetService<IWindowsFormsEditorService>();
            var listBox = new ListBoxEx(provider, null)
            {
                BorderStyle = BorderStyle.None,
                DrawMode = DrawMode.Normal,
            };
            listBox.Height = Math.Min(MaxDisplayListBoxItems, items.Length) * listBox.ItemHeight;
            listBox.Items.AddRange(items);
            listBox.Click +=
                delegate (object sender, EventArgs args)
                {
                    if (((ListBoxEx)sender).SelectedIndex >= 0)
                    {
                        windowsFormsEditorService.CloseDropDown();
                    }
                };
            windowsFormsEditorService.DropDownControl(listBox);
            return listBox;
        }

        private static object ShowOpenFileDialog(FileEditorOptions options, object value)
        {
            var fileName = value as string;
            using (var dialog = new OpenFileDialog())
            {
                // The dialog is pre-filled only when the value parses as an absolute file URI, for
                // example a rooted path like C:\img.png; a bare name like img.png fails to parse
                // and the dialog starts empty.
                Uri.TryCreate(fileName, UriKind.Absolute, out var uri);
                if (uri is not null && uri.IsFile)
                    dialog.FileName = !string.IsNullOrEmpty(fileName) ? fileName : string.Empty;
                dialog.Title = options.OpenDialogTitle;
                dialog.Filter = options.OpenDialogFilter;
                // Only OK replaces the value; any other result returns the original.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    value = dialog.FileName;
                }
            }
            return value;
        }
    }
}
