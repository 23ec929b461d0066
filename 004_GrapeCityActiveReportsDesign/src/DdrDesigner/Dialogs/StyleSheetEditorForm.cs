/*
 * Shows a modal editor for a report's style sheet: it loads the sheet from a file or from one of
 * the report's embedded style sheets, lists its styles, edits the selected style in a property
 * grid, and saves back to a file or into the report. To load, OpenStyleSheet points the report's
 * StyleSheetSource and StyleSheetValue at the chosen sheet and reads it through a
 * StyleSheetService. FormClosed puts the report's original pair back, and the caller reads the
 * chosen source from the public Source and Value. IsDirty tracks unsaved work; it is set by adds,
 * deletes and host component changes, and cleared by open and save. OK saves first when the sheet
 * is dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs
{
    // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using IServiceContainer = System.ComponentModel.Design.IServiceContainer;
	/// <summary>
	/// Represents a class that contains a style sheet editor form.
	/// </summary>
	internal class StyleSheetEditorForm : Form
	{
		/// <summary>
		/// Represents a class that contains stylesheet information objects.
		/// </summary>
		private class StylesheetInfo
		{
			/// <summary>
			/// Gets the value.
			/// </summary>
			public string Value { get; private set; }

			/// <summary>
			/// Gets the description.
			/// </summary>
			public string Descriprion { get; private set; }

			/// <summary>
			/// Initializes a new instance of the StylesheetInfo class.
			/// </summary>
			/// <param name="value">The specified value.</param>
			/// <param name="descriprion">The specified description.</param>
			public StylesheetInfo(string value, string descriprion = "")
			{
				Value = value;
				Descriprion = descriprion;
			}
		}

		/// <summary>
		/// Represents a class that contains items for the list box.
		/// </summary>
		private class ListBoxItem
		{
			/// <summary>
			/// Wraps a style designer so the list box can show it by name; ToString reads
			/// Style.Name on every call, so a rename appears only once the list box redraws the
			/// item.
			/// </summary>
			private readonly StyleTypedDesigner _value;
			public StyleTypedDesigner Value => _value;
			public ListBoxItem(StyleTypedDesigner value)
			{
				_value = value;
			}

			public override string ToString()
			{
				return Value.Style.Name;
			}
		}

		/// <summary>
		/// The editor's own two-way split of where a sheet lives; GetStylesheetSource and
		/// GetSourceType convert between it and the report model's StyleSheetSource.
		/// </summary>
		private enum SourceType
		{
			File,
			EmbeddedResource,
		}

		private const SourceType DefaultSourceType = SourceType.File;

		private readonly IDesignerHost _designerHost;
		private readonly PageReportModel.Report _report;
		/// <summary>
		/// The report's source and value as they were at construction; loading overwrites the
		/// report's pair, and FormClosed restores these two.
		/// </summary>
		private readonly PageReportModel.StyleSheetSource _srcSource;
		private readonly string _srcValue;
		/// <summary>
		/// One designer per style in StyleSheet, kept in the same order as the list box items; its
		/// ItemNameChanged event drives the list box refresh.
		/// </summary>
		private readonly StyleTypedDesignerList _styleDesigners = new StyleTypedDesignerList();
		private readonly PropertyDescriptor _embeddedStyleSheetsDescriptor;
		private readonly ResourceLocator _resourceLocator;

		/// <summary>
		/// Where OK saves a dirty sheet; it is set on every open and every successful save.
		/// </summary>
		private SourceType _currentStyleSheetSourceType;

		/// <summary>
		/// Gets or sets a value that indicates whether the stylesheet is dirty.
		/// </summary>
		/// <value>
		/// true if the stylesheet is dirty; otherwise, false.
		/// </value>
		private bool IsDirty { get; set; }

		/// <summary>
		/// Gets or sets the style sheet.
		/// </summary>
		/// <value>
		/// A StyleSheet object that represents the style sheet.
		/// </value>
		private StyleSheet StyleSheet { get; set; }

		/// <summary>
		/// Gets the style sheet source.
		/// </summary>
		/// <value>
		/// A StyleSheetSource value that represents the style sheet source.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PageReportModel.StyleSheetSource Source { get; private set; }

		/// <summary>
		/// Gets the style sheet path.
		/// </summary>
		/// <value>
		/// A string value that represents the style sheet path.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Value { get; private set; }

		/// <summary>
		/// Value may be an expression, so it is evaluated when the host offers an evaluator; with
		/// no service or a null result the raw Value is returned, and a null Value gives null.
		/// </summary>
		private string EvaluatedValue
		{
			get
			{
				if (Value == null)
					return null;

				var evaluator = _designerHost.GetService<IExpressionEvaluatorService>();

				var res = evaluator?.Evaluate(Value);
				if (res != null)
					return res.ToString();

				return Value;
			}
		}

		/// <summary>
		/// Runs once, before the type is first used, so the resources read by LocalizeComponent and
		/// the message boxes are set up through EmbeddedResourceManager.
		/// </summary>
		static StyleSheetEditorForm()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(CommonResources), typeof(StyleSheetResources));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StyleSheetEditorForm"/> class.
		/// </summary>
		/// <param name="report">The <see cref="Report"/> instance.</param>
		/// <param name="styleSheetSource">An instance of the <see cref="StyleSheetSource"/> class.</param>
		/// <param name="styleSheetValue">An instance of the <see cref="ExpressionInfo"/> class.</param>
		public StyleSheetEditorForm(PageReportModel.Report report, PageReportModel.StyleSheetSource styleSheetSource, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo styleSheetValue)
		{
			// LocalizeComponent runs after InitializeComponent so its texts replace those applied
			// from the form's resources.
			InitializeComponent();
			LocalizeComponent();
			Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			_report = report;
			// Captured before OpenStyleSheet overwrites the report's pair, so the close handler
			// can restore them.
			_srcSource = _report.StyleSheetSource;
			_srcValue = _report.StyleSheetValue;

			_designerHost = _report.Site.GetService<IDesignerHost>();
			_resourceLocator = _designerHost.GetService<ResourceLocator>();

			// Subscribes before loading; change events raised while loading are harmless because
			// OpenStyleSheet clears IsDirty at its end.
			RegisterEvents();

			var propertyItemProvider = Services.UI.PropertyItemProvider.Create(report);
			_embeddedStyleSheetsDescriptor = propertyItemProvider.GetPropertyDescriptor("EmbeddedStyleSheets");

			try
			{
				// An empty expression becomes null, which loads an empty new sheet.
				var stylesheetValue = DesignerUtilities.IsEmptyExpression(styleSheetValue) ? null : styleSheetValue.ToString();
				var isOpened = OpenStyleSheet(styleSheetSource, stylesheetValue);
				// When no named sheet was opened, the sheet counts as new and unsaved, so OK will
				// ask where to save it because Value is null.
				if (!isOpened)
					Value = null;
				IsDirty = !isOpened;
				// OpenStyleSheet already refreshed the header, but IsDirty may have changed since.
				RefreshFormHeader();
			}
			catch
			{
				MessageBox.Show(this, StyleSheetResources.LoadErrorMessage);
				// Retries with a null value so the form still opens on an empty sheet; Source is
				// whatever the property holds at that point.
				OpenStyleSheet(Source, null);
			}

			lbStyles.Select();
		}

		private void LocalizeComponent()
		{
			Text = CommonResources.StylesheetEditorTitle;

			bAdd.Text = CommonResources.AddStyle;
			bDelete.Text = CommonResources.RemoveStyle;
			bOk.Text = CommonResources.OK;
			bCancel.Text = CommonResources.Cancel;

			miEmbed.Text = CommonResources.MenuSaveStyleSheetToEmbedded;
			miOpenEmbedded.Text = CommonResources.MenuOpenEmbededStyleSheet;
			miOpenFromFile.Text = CommonResources.MenuOpenStyleSheetFromFile;
			miSaveToFile.Text = CommonResources.MenuSaveStyleSheetToFile;

			tsbOpen.Text = CommonResources.TooltipOpenStyleSheet;
			tsbSave.Text = CommonResources.TooltipSaveStyleSheet;
		}

		/// <summary>
		/// Returns without changes if the dialog is cancelled; otherwise the style is added to the
		/// sheet, the designers and the list box, and then selected.
		/// </summary>
		private void AddNewStyle()
		{
			var dialog = new NewStyleDialog(StyleSheet);
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;

			var newStyle = CreateStyle(dialog.StyleName, dialog.StyleParent, dialog.StyleType);
			StyleSheet.Add(newStyle);
			IsDirty = true;
			var item = new StyleTypedDesigner(newStyle);
			// The site is named from the count before the add, so with three designers the new one
			// becomes "Style3".
			item.Site = new Designers.ItemSite(() => _report.Site, item, "Style" + _styleDesigners.Count);
			_styleDesigners.Add(item);
			lbStyles.Items.Add(new ListBoxItem(item));
			// Clearing first matters with multi-select; selecting only the new last item makes the
			// property grid show it.
			lbStyles.SelectedItems.Clear();
			lbStyles.SelectedIndex = lbStyles.Items.Count - 1;
		}

		private void DeleteSelectedStyles()
		{
			if (lbStyles.SelectedItems.Count == 0)
				return;

			// With several items selected this is the first selected index.
			var currentIndex = lbStyles.SelectedIndex;
			// Copied to a list because removing items from the list box changes SelectedItems
			// during the loop.
			var selItems = lbStyles.SelectedItems.Cast<ListBoxItem>().ToList();
			var caption = StyleSheetResources.DeletionConfirmHeader;
			var message = selItems.Count == 1
				? string.Format(StyleSheetResources.ItemDeletionConfirmMessage, selItems[0].Value.Style.Name)
				: string.Format(StyleSheetResources.ItemsDeletionConfirmMessage, selItems.Count);

			if (MessageBox.Show(this, message, caption, MessageBoxButtons.OKCancel) != DialogResult.OK)
				return;

			IsDirty = true;
			lbStyles.BeginUpdate();

			try
			{
				// Each style leaves the designer list, the sheet and the list box together,
				// keeping the three in step.
				foreach (var item in selItems)
				{
					_styleDesigners.Remove(item.Value);
					StyleSheet.Remove(item.Value.Style);
					lbStyles.Items.Remove(item);
				}
			}
			finally
			{
				lbStyles.EndUpdate();
			}
			// Selects the item before the old position, or the first item; with five items and
			// index 2 deleted, four remain and index 1 is selected. Nothing is selected when no
			// styles remain.
			if (_styleDesigners.Count > 0)
				lbStyles.SelectedIndex = lbStyles.Items.Count >= currentIndex && currentIndex != 0 ? currentIndex - 1 : 0;
		}

		private static Style CreateStyle(string name, Style parentStyle, StyleType type)
		{
			Style newStyle = new Style(name, parentStyle, type, false);

			// Only root CheckBox and Table styles get 2pt padding on all four sides; a style with
			// a parent keeps what the constructor gives it.
			if (newStyle.ParentStyle == null && (newStyle.Type == StyleType.CheckBox || newStyle.Type == StyleType.Table))
			{
				newStyle.PaddingLeft = "2pt";
				newStyle.PaddingRight = "2pt";
				newStyle.PaddingTop = "2pt";
				newStyle.PaddingBottom = "2pt";
			}

			return newStyle;
		}

		private void OpenStyleSheet(SourceType sourceType)
		{
			var stylesheetValue = ShowOpenDialog(sourceType);
			// A cancelled or empty choice leaves the current sheet open.
			if (string.IsNullOrEmpty(stylesheetValue))
				return;
			try
			{
				OpenStyleSheet(GetStylesheetSource(sourceType), stylesheetValue);
			}
			catch (Exception)
			{
				MessageBox.Show(this, StyleSheetResources.LoadErrorMessage);
			}
		}

		/// <summary>
		/// Returns true only when a non-blank value named a sheet; a null or blank value loads an
		/// empty new sheet and returns false.
		/// </summary>
		private bool OpenStyleSheet(PageReportModel.StyleSheetSource source, string value)
		{
			// The report's pair is changed so the StyleSheetService reads the requested sheet;
			// FormClosed undoes this.
			_report.StyleSheetSource = source;
			_report.StyleSheetValue = value;
			var service = new GrapeCity.ActiveReports.Rendering.StyleSheetService(_report, _resourceLocator, _designerHost, null);
			_currentStyleSheetSourceType = GetSourceType(source, value);

			// A missing sheet becomes a new empty StyleSheet, so StyleSheet is not left null after
			// this call.
			StyleSheet = ((GrapeCity.ActiveReports.Rendering.IStyleSheetService)service).StyleSheet ?? new StyleSheet();
			var extService = _designerHost.GetService<GrapeCity.ActiveReports.Rendering.IStyleSheetService>() as DesignerStyleSheetService;
			// Hands the loaded sheet to the host's designer style sheet service, when one is
			// registered, so the designer uses the sheet being edited.
			if (extService != null)
				extService.SetStyleSheet(StyleSheet);

			ReloadStyles();
			Source = source;
			Value = value;
			IsDirty = false;
			RefreshFormHeader();
			// Source and Value are set only after loading succeeds, so a load that throws leaves
			// them as they were.
			return !string.IsNullOrWhiteSpace(value);
		}

		private bool SaveStyleSheet(SourceType sourceType, string value)
		{
			try
			{
				// A null value means Save As, so the user picks the target; OK passes the current
				// Value, so the sheet is saved back to the same place without a dialog.
				var styleSheetInfo = value == null
					? ShowSaveDialog(sourceType)
					: new StylesheetInfo(value);
				// Cancel or an empty name returns false, so OK keeps the form open.
				if (styleSheetInfo == null || string.IsNullOrEmpty(styleSheetInfo.Value))
					return false;

				switch (sourceType)
				{
					case SourceType.File:
						SaveStyleSheetToFile(styleSheetInfo.Value);
						Value = styleSheetInfo.Value;
						break;
					case SourceType.EmbeddedResource:
						EmbedStyleSheet(styleSheetInfo.Value);
						Value = styleSheetInfo.Value;
						break;
					default:
						return false;
				}

				_currentStyleSheetSourceType = sourceType;
				Source = GetStylesheetSource(sourceType);
				IsDirty = false;
				RefreshFormHeader();
				return true;

			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		private void SaveStyleSheetToFile(string path)
		{
			var baseUri = _resourceLocator.BaseUri;
			using (var fileStream = new FileStream(baseUri != null ? new Uri(baseUri, path).LocalPath : path, FileMode.Create, FileAccess.Write))
			{
				StyleSheet.Save(fileStream);
			}
		}

		private void EmbedStyleSheet(string name)
		{
			// The change is made inside a ComponentUpdate scope for the EmbeddedStyleSheets
			// descriptor.
			using (new ComponentUpdate(_report, _embeddedStyleSheetsDescriptor))
			{
				// Names are matched exactly and case-sensitively; a match has its Data replaced,
				// otherwise a new entry is added.
				var stylesheet = _report.EmbeddedStyleSheets.FirstOrDefault(x => x.Name == name);
				if (stylesheet == null)
				{
					stylesheet = new EmbeddedStyleSheet(name, StyleSheet);
					_report.EmbeddedStyleSheets.Add(stylesheet);
				}
				else
				{
					using (var stream = new MemoryStream())
					{
						StyleSheet.Save(stream);
						// The saved bytes are decoded with Encoding.Unicode before being stored as
						// the entry's text.
						stylesheet.Data = System.Text.Encoding.Unicode.GetString(stream.ToArray());
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the user cancels; the embedded-name chooser is shown through the
		/// site's IUIService, the file dialog directly with this form as owner.
		/// </summary>
		private StylesheetInfo ShowSaveDialog(SourceType sourceType)
		{
			var service = _report.Site.GetService<IUIService>();
			switch (sourceType)
			{
				case SourceType.File:
					using (var dialog = new SaveFileDialog { Filter = StyleSheetResources.FilesFilter })
					{
						return dialog.ShowDialog(this) == DialogResult.OK ? new StylesheetInfo(dialog.FileName) : null;
					}
				case SourceType.EmbeddedResource:
					using (var dialog = new ChooseStyleSheetDialog(_report.EmbeddedStyleSheets, true))
					{
						dialog.Text = StyleSheetResources.QueryStylesheetNameHeader;
						dialog.Message = StyleSheetResources.QueryStylesheetNameText;
						return service.ShowDialog(dialog) == DialogResult.OK ? new StylesheetInfo(dialog.StyleSheetName) : null;
					}
				default:
					return null;
			}
		}

		/// <summary>
		/// Same pattern as ShowSaveDialog, but it returns the chosen name alone and passes false to
		/// the chooser.
		/// </summary>
		private string ShowOpenDialog(SourceType sourceType)
		{
			var service = _report.Site.GetService<IUIService>();
			switch (sourceType)
			{
				case SourceType.File:
					using (var dialog = new OpenFileDialog { Filter = StyleSheetResources.FilesFilter })
					{
						return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
					}
				case SourceType.EmbeddedResource:
					using (var dialog = new ChooseStyleSheetDialog(_report.EmbeddedStyleSheets, false))
					{
						dialog.Text = StyleSheetResources.ChooseStylesheetHeader;
						dialog.Message = StyleSheetResources.ChooseStylesheetText;
						return service.ShowDialog(dialog) == DialogResult.OK ? dialog.StyleSheetName : null;
					}
				default:
					return null;
			}
		}

		private void ReloadStyles()
		{
			// Sites are named by position, Style0, Style1 and so on, in the sheet's order.
			_styleDesigners.Clear();
			foreach (var item in StyleSheet.Select(style => new StyleTypedDesigner(style)))
			{
				item.Site = new Designers.ItemSite(() => _report.Site, item, "Style" + _styleDesigners.Count);
				_styleDesigners.Add(item);

			}
			RefreshListBox();
		}

		private void RefreshListBox()
		{
			lbStyles.BeginUpdate();
			try
			{
				lbStyles.SelectedItems.Clear();
				lbStyles.Items.Clear();

				foreach (var item in _styleDesigners)
				{
					lbStyles.Items.Add(new ListBoxItem(item));
				}

				// Selecting the first style raises SelectedIndexChanged, which fills the property
				// grid.
				if (_styleDesigners.Count > 0)
					lbStyles.SelectedIndex = 0;
			}
			finally
			{
				lbStyles.EndUpdate();
			}
		}

		/// <summary>
		/// Builds the caption from the evaluated value; for example a file value of
		/// C:\Reports\main.xml shows "main.xml", an embedded "Corporate" shows "Corporate" plus the
		/// embedded suffix, an empty value shows the new-sheet text, and a dirty sheet passes "*"
		/// as the second format argument.
		/// </summary>
		private void RefreshFormHeader()
		{
			string name = string.Empty;
			string description = string.Empty;
			string dirtyMarker = IsDirty ? "*" : string.Empty;

			var evaluated = EvaluatedValue;
			var type = GetSourceType(Source, evaluated);

			switch (type)
			{
				case SourceType.File:
					name = evaluated != null ? new FileInfo(evaluated).Name : string.Empty;
					break;
				case SourceType.EmbeddedResource:
					name = evaluated ?? string.Empty;
					description = StyleSheetResources.EmbeddedSuffix;
					break;
			}

			if (string.IsNullOrEmpty(name))
				name = StyleSheetResources.NewStyleSheetText;

			if (!string.IsNullOrEmpty(description))
				name += " " + description;

			Text = string.Format(StyleSheetResources.StyleSheetEditorFormHeader, name, dirtyMarker);
		}

		/// <summary>
		/// Acts only when the renamed designer is the selected item.
		/// </summary>
		private void ItemNameChanged(object sender, StyleTypedDesigner.NameChangeEventArgs e)
		{
			var item = lbStyles.SelectedItem as ListBoxItem;
			if (item == null || item.Value != e.StyleTypedDesigner)
				return;

			lbStyles.BeginUpdate();
			// Assigning the same item back makes the list box redraw it, which picks up the new
			// name from ToString.
			lbStyles.Items[lbStyles.SelectedIndex] = lbStyles.SelectedItem;
			lbStyles.EndUpdate();
		}

		private void lbStyles_SelectedIndexChanged(object sender, EventArgs e)
		{
			StyleTypedDesigner item = null;
			// The grid shows a style only when exactly one is selected; with none or several it is
			// cleared.
			if (lbStyles.SelectedItems.Count == 1 && lbStyles.SelectedItem != null)
			{
				item = ((ListBoxItem)lbStyles.SelectedItem).Value;
			}
			propertyGrid.SelectedObject = item;
			bDelete.Enabled = lbStyles.SelectedItems.Count > 0;
		}

		private void ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Any ComponentChanged from the host's change service marks the sheet dirty.
			IsDirty = true;
			RefreshFormHeader();
		}

		private void lbStyles_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Insert:
					AddNewStyle();
					break;
				case Keys.Delete:
					DeleteSelectedStyles();
					break;
			}
		}

		private void miOpenFromFile_Click(object sender, EventArgs e)
		{
			OpenStyleSheet(SourceType.File);
		}

		private void miOpenEmbedded_Click(object sender, EventArgs e)
		{
			OpenStyleSheet(SourceType.EmbeddedResource);
		}

		private void miSaveToFile_Click(object sender, EventArgs e)
		{
			SaveStyleSheet(SourceType.File, null);
		}

		private void miEmbed_Click(object sender, EventArgs e)
		{
			SaveStyleSheet(SourceType.EmbeddedResource, null);
		}

		private void bAdd_Click(object sender, EventArgs e)
		{
			AddNewStyle();
		}

		private void bDelete_Click(object sender, EventArgs e)
		{
			DeleteSelectedStyles();
		}

		private void bOk_Click(object sender, EventArgs e)
		{
			// Only a dirty sheet is saved; if that save fails or is cancelled the form stays open.
			if (IsDirty && !SaveStyleSheet(_currentStyleSheetSourceType, Value))
				return;

			DialogResult = DialogResult.OK;
			Close();
		}

		private void StyleSheetEditorForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			UnregisterEvents();
			// Runs however the form closes, so the report always gets its original pair back.
			_report.StyleSheetSource = _srcSource;
			_report.StyleSheetValue = _srcValue;
		}

		/// <summary>
		/// Drops any existing registration of the type and registers the instance the provider
		/// returns for it.
		/// </summary>
		private static void ReplaceService(Type serviceType, IServiceContainer serviceContainer, IServiceProvider serviceProvider)
		{
			serviceContainer.RemoveService(serviceType);
			serviceContainer.AddService(serviceType, serviceProvider.GetService(serviceType));
		}

		private static void ReplaceService(Type serviceType, IServiceContainer serviceContainer, object service)
		{
			serviceContainer.RemoveService(serviceType);
			serviceContainer.AddService(serviceType, service);
		}

		/// <summary>
		/// Must be paired with UnregisterEvents, which FormClosed calls; otherwise the host's
		/// change service keeps calling this form.
		/// </summary>
		private void RegisterEvents()
		{
			_designerHost.GetService<IComponentChangeService>().ComponentChanged += ComponentChanged;
			_styleDesigners.ItemNameChanged += ItemNameChanged;
		}

		private void UnregisterEvents()
		{
			_designerHost.GetService<IComponentChangeService>().ComponentChanged -= ComponentChanged;
			_styleDesigners.ItemNameChanged -= ItemNameChanged;
		}

		private SourceType GetSourceType(PageReportModel.StyleSheetSource source, string value)
		{
			// Every source other than EmbeddedResource maps to File, whatever the value.
			if (source == StyleSheetSource.EmbeddedResource)
				return SourceType.EmbeddedResource;
			Uri.TryCreate(_resourceLocator.BaseUri, value, out var dummy);

			return SourceType.File;
		}

		private static PageReportModel.StyleSheetSource GetStylesheetSource(SourceType sourceType)
		{
			return sourceType == SourceType.File ? PageReportModel.StyleSheetSource.File : PageReportModel.StyleSheetSource.EmbeddedResource;
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelStyles;
		private System.Windows.Forms.Panel panelStylesButtons;
		private System.Windows.Forms.Button bDelete;
		private System.Windows.Forms.Button bAdd;
		private System.Windows.Forms.ListBox lbStyles;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.Panel panelMiddle;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bOk;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripDropDownButton tsbOpen;
		private System.Windows.Forms.ToolStripDropDownButton tsbSave;
		private System.Windows.Forms.ToolStripMenuItem miOpenFromFile;
		private System.Windows.Forms.ToolStripMenuItem miOpenEmbedded;
		private System.Windows.Forms.ToolStripMenuItem miSaveToFile;
		private System.Windows.Forms.ToolStripMenuItem miEmbed;

		/// <summary>
		/// Disposes the designer-created components container when present, then the form itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout from the form's resources: the list box allows extended multi-select
		/// and handles Insert and Delete keys, Cancel closes through its DialogResult without
		/// saving, and OK goes through bOk_Click.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StyleSheetEditorForm));
			panelMain = new System.Windows.Forms.Panel();
			propertyGrid = new System.Windows.Forms.PropertyGrid();
			panelMiddle = new System.Windows.Forms.Panel();
			panelStyles = new System.Windows.Forms.Panel();
			lbStyles = new System.Windows.Forms.ListBox();
			panelStylesButtons = new System.Windows.Forms.Panel();
			bDelete = new System.Windows.Forms.Button();
			bAdd = new System.Windows.Forms.Button();
			panelBottom = new System.Windows.Forms.Panel();
			bCancel = new System.Windows.Forms.Button();
			bOk = new System.Windows.Forms.Button();
			toolStrip = new System.Windows.Forms.ToolStrip();
			tsbOpen = new System.Windows.Forms.ToolStripDropDownButton();
			miOpenFromFile = new System.Windows.Forms.ToolStripMenuItem();
			miOpenEmbedded = new System.Windows.Forms.ToolStripMenuItem();
			tsbSave = new System.Windows.Forms.ToolStripDropDownButton();
			miSaveToFile = new System.Windows.Forms.ToolStripMenuItem();
			miEmbed = new System.Windows.Forms.ToolStripMenuItem();
			panelMain.SuspendLayout();
			panelStyles.SuspendLayout();
			panelStylesButtons.SuspendLayout();
			panelBottom.SuspendLayout();
			toolStrip.SuspendLayout();
			SuspendLayout();
			// 
			// panelMain
			// 
			resources.ApplyResources(panelMain, "panelMain");
			panelMain.Controls.Add(propertyGrid);
			panelMain.Controls.Add(panelMiddle);
			panelMain.Controls.Add(panelStyles);
			panelMain.Controls.Add(panelBottom);
			panelMain.Name = "panelMain";
			// 
			// propertyGrid
			// 
			propertyGrid.CommandsVisibleIfAvailable = false;
			resources.ApplyResources(propertyGrid, "propertyGrid");
			propertyGrid.Name = "propertyGrid";
			// 
			// panelMiddle
			// 
			resources.ApplyResources(panelMiddle, "panelMiddle");
			panelMiddle.Name = "panelMiddle";
			// 
			// panelStyles
			// 
			panelStyles.Controls.Add(lbStyles);
			panelStyles.Controls.Add(panelStylesButtons);
			resources.ApplyResources(panelStyles, "panelStyles");
			panelStyles.Name = "panelStyles";
			// 
			// lbStyles
			// 
			resources.ApplyResources(lbStyles, "lbStyles");
			lbStyles.FormattingEnabled = true;
			lbStyles.Name = "lbStyles";
			lbStyles.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			lbStyles.SelectedIndexChanged += new System.EventHandler(lbStyles_SelectedIndexChanged);
			lbStyles.KeyDown += new System.Windows.Forms.KeyEventHandler(lbStyles_KeyDown);
			// 
			// panelStylesButtons
			// 
			panelStylesButtons.Controls.Add(bDelete);
			panelStylesButtons.Controls.Add(bAdd);
			resources.ApplyResources(panelStylesButtons, "panelStylesButtons");
			panelStylesButtons.Name = "panelStylesButtons";
			// 
			// bDelete
			// 
			resources.ApplyResources(bDelete, "bDelete");
			bDelete.Name = "bDelete";
			bDelete.UseVisualStyleBackColor = true;
			bDelete.Click += new System.EventHandler(bDelete_Click);
			// 
			// bAdd
			// 
			resources.ApplyResources(bAdd, "bAdd");
			bAdd.Name = "bAdd";
			bAdd.UseVisualStyleBackColor = true;
			bAdd.Click += new System.EventHandler(bAdd_Click);
			// 
			// panelBottom
			// 
			panelBottom.Controls.Add(bCancel);
			panelBottom.Controls.Add(bOk);
			resources.ApplyResources(panelBottom, "panelBottom");
			panelBottom.Name = "panelBottom";
			// 
			// bCancel
			// 
			resources.ApplyResources(bCancel, "bCancel");
			bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			bCancel.Name = "bCancel";
			bCancel.UseVisualStyleBackColor = true;
			// 
			// bOk
			// 
			resources.ApplyResources(bOk, "bOk");
			bOk.Name = "bOk";
			bOk.UseVisualStyleBackColor = true;
			bOk.Click += new System.EventHandler(bOk_Click);
			// 
			// toolStrip
			// 
			toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { tsbOpen, tsbSave });
			resources.ApplyResources(toolStrip, "toolStrip");
			toolStrip.Name = "toolStrip";
			// 
			// tsbOpen
			// 
			tsbOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbOpen.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { miOpenFromFile, miOpenEmbedded });
			resources.ApplyResources(tsbOpen, "tsbOpen");
			tsbOpen.Name = "tsbOpen";
			// 
			// miOpenFromFile
			// 
			miOpenFromFile.Name = "miOpenFromFile";
			resources.ApplyResources(miOpenFromFile, "miOpenFromFile");
			miOpenFromFile.Click += new System.EventHandler(miOpenFromFile_Click);
			// 
			// miOpenEmbedded
			// 
			miOpenEmbedded.Name = "miOpenEmbedded";
			resources.ApplyResources(miOpenEmbedded, "miOpenEmbedded");
			miOpenEmbedded.Click += new System.EventHandler(miOpenEmbedded_Click);
			// 
			// tsbSave
			// 
			tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbSave.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { miSaveToFile, miEmbed });
			resources.ApplyResources(tsbSave, "tsbSave");
			tsbSave.Name = "tsbSave";
			// 
			// miSaveToFile
			// 
			miSaveToFile.Name = "miSaveToFile";
			resources.ApplyResources(miSaveToFile, "miSaveToFile");
			miSaveToFile.Click += new System.EventHandler(miSaveToFile_Click);
			// 
			// miEmbed
			// 
			miEmbed.Name = "miEmbed";
			resources.ApplyResources(miEmbed, "miEmbed");
			miEmbed.Click += new System.EventHandler(miEmbed_Click);
			// 
			// StyleSheetEditorForm
			// 
			AcceptButton = bOk;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			CancelButton = bCancel;
			Controls.Add(panelMain);
			Controls.Add(toolStrip);
			MinimizeBox = false;
			Name = "StyleSheetEditorForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosed += new System.Windows.Forms.FormClosedEventHandler(StyleSheetEditorForm_FormClosed);
			panelMain.ResumeLayout(false);
			panelStyles.ResumeLayout(false);
			panelStylesButtons.ResumeLayout(false);
			panelBottom.ResumeLayout(false);
			toolStrip.ResumeLayout(false);
			toolStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
