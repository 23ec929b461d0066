/*
 * Drop-down editor for file name properties. It lists resource files of one extension from the
 * report's resource location and adds a final Browse entry. It returns the chosen file name, a
 * path picked in an open-file dialog, or the unchanged value. Subclasses supply the extension and
 * the dialog's title and filter through GetOptions. GetFiles needs both a resource provider and a
 * resource locator from the context; if either is missing, the list holds only Browse.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Base class for the file name editors with a drop down list of files
	/// </summary>
	internal abstract class FileTypeEditorBase : UITypeEditor
	{
		/// <summary>
		/// Caps the drop-down height at ten rows; longer lists scroll.
		/// </summary>
		private const int MaxDisplayListBoxItems = 10;

		/// <summary>
		/// Data structure with all the information that is go to open file 
		/// with and without drop down box
		/// </summary>
		protected struct FileEditorOptions
		{
			/// <summary>
			/// Title shown on the open-file dialog reached through Browse.
			/// </summary>
			public string OpenDialogTitle;

			/// <summary>
			/// Filter string in OpenFileDialog format for that dialog.
			/// </summary>
			public string OpenDialogFilter;

			/// <summary>
			/// Extension without the leading dot, since EditValue prepends one; for example "xml"
			/// becomes ".xml".
			/// </summary>
			public string DropDownFilesExtension;
		}

		/// <summary>
		/// Suffix for the of file open dialog
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate")]
		protected const string TitleSuffix = "FileTypeEditor_OpenFileTitle";

		/// <summary>
		/// Suffix for the of file open dialog
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate")]
		protected const string FilterSuffix = "FileTypeEditor_Filter";

		/// <inheritdoc />
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Drop-down style makes the designer show the file list below the property instead of
			// a modal dialog.
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Get options specific to the property to configure file open dialog and drop down box
		/// Value should present in resource file
		/// </summary>
		protected abstract FileEditorOptions GetOptions(ITypeDescriptorContext context);

		/// <inheritdoc />
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context is null)
			{
				// Without a context no options can be read, so the plain UITypeEditor behavior
				// applies and the value is returned unchanged.
				return base.EditValue(null, provider, value);
			}

			var options = GetOptions(context);
			var imageFiles = new List<string>();
			// Only file names are kept, so picking a listed file returns a name such as "a.png",
			// not its full path.
			imageFiles.AddRange(GetFiles(context, "." + options.DropDownFilesExtension)
				.Select(Path.GetFileName));
			imageFiles.Add(CommonResources.FileTypeEditor_Browse);

			var items = imageFiles.Cast<Object>().ToArray();
			var listBox = ShowDropBox(provider, items);

			// Browse is always the last entry; with no files found it sits at index 0.
			if (listBox.SelectedIndex == items.Length - 1) // Browser item
			{
				return ShowOpenFileDialog(options, value);
			}
			else if (listBox.SelectedIndex < 0 || listBox.SelectedIndex >= listBox.Items.Count)
			{
				return value;
			}

			return listBox.SelectedItem;
		}

		private IEnumerable<string> GetFiles(ITypeDescriptorContext context, string extention)
		{
			if (!(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IReportResourceProvider), context) is
				    IReportResourceProvider resourceProvider))
				return new string[0];

			if (!(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ResourceLocator), context) is ResourceLocator locator))
				return new string[0];

			var baseUrl = locator.BaseUri;
			// The extension is passed as the only filter, and entries that are not IReportResource
			// are dropped.
			return resourceProvider.GetResources(baseUrl, new[] { extention })
				.OfType<IReportResource>()
				.Select(resource => resource.Path);
		}

		private ListBoxEx ShowDropBox(IServiceProvider provider, object[] items)
		{
			var editorService = provider.FindService<IWindowsFormsEditorService>();
			var wrapperListBox = new ListBoxEx(provider, null)
			{
				BorderStyle = BorderStyle.None, DrawMode = DrawMode.Normal
			};
			// For example, 3 files plus Browse give 4 rows, while 25 entries are shown 10 rows
			// high.
			wrapperListBox.Height = Math.Min(MaxDisplayListBoxItems, items.Length) * wrapperListBox.ItemHeight;

			wrapperListBox.Items.AddRange(items);
			// The drop-down closes only on a click that leaves a selected row.
			wrapperListBox.Click += (obj, args) =>
			{
				var listBox = (ListBoxEx) obj;
				if (listBox.SelectedIndex >= 0)
					editorService.CloseDropDown();
			};

			// DropDownControl blocks until the drop-down closes, so EditValue reads the selection
			// afterwards.
			editorService.DropDownControl(wrapperListBox);
			return wrapperListBox;
		}

		private static object ShowOpenFileDialog(FileEditorOptions options, object value)
		{
			var oldFileName = value as string;
			using (var openDialog = new OpenFileDialog())
			{
				// Only an absolute file URI seeds the dialog, so a bare name or relative path
				// opens it with no file name.
				Uri.TryCreate(oldFileName, UriKind.Absolute, out var fullUri);
				if (fullUri != null && fullUri.IsFile)
					openDialog.FileName =
						!String.IsNullOrEmpty(oldFileName)
							? oldFileName
							: string.Empty;

				openDialog.Title = options.OpenDialogTitle;
				openDialog.Filter = options.OpenDialogFilter;
				if (openDialog.ShowDialog() == DialogResult.OK)
				{
					// Cancel leaves the value unchanged.
					value = openDialog.FileName;
				}
			}

			return value;
		}
	}
}
