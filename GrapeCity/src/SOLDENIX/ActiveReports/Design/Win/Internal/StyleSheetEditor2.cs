/*
 * Edits a report's style sheet in a dialog: it loads the sheet from an external file or from one
 * of the report's embedded style sheets, wraps each style in a designer listed in the list box and
 * edited in the property grid, and writes the sheet back to a file or into the report's embedded
 * style sheets. Opening a sheet temporarily points the report at the chosen source so a
 * StyleSheetService can load it, and closing the form restores the report's original source and
 * value. IsDirty records unsaved edits and is shown in the title. OK saves a dirty sheet and
 * closes only if that save succeeds; callers then read Source and Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using IServiceContainer = System.ComponentModel.Design.IServiceContainer;
	internal class StyleSheetEditor2 : Form
	{
		private const SourceType DefaultSourceType = StyleSheetEditor2.SourceType.File;
		private readonly IDesignerHost _designerHost;
		private readonly Report _report;
		/// <summary>
		/// Snapshot of the report's style sheet source taken before any open call overwrites it;
		/// restored when the form closes.
		/// </summary>
		private readonly StyleSheetSource _srcSource;
		private readonly string _srcValue;
		private readonly PropertyDescriptor _embeddedStyleSheetsDescriptor;
		private readonly ResourceLocator _resourceLocator;
		/// <summary>
		/// Kept in the same order as the list box items, so a list index and a designer index refer
		/// to the same style.
		/// </summary>
		private readonly StyleTypedDesignerList _styleDesigners = new StyleTypedDesignerList();
		/// <summary>
		/// Kind of store the current sheet came from or was last saved to; OK saves back to this
		/// kind.
		/// </summary>
		private StyleSheetEditor2.SourceType _currentStyleSheetSourceType;

		private IContainer components;
		private Panel panelMain;
		private Panel panelBottom;
		private Panel panelStyles;
		private Panel panelStylesButtons;
		private Button bDelete;
		private Button bAdd;
		private ListBox lbStyles;
		private PropertyGrid propertyGrid;
		private Panel panelMiddle;
		private Button bCancel;
		private Button bOk;
		private ToolStrip toolStrip;
		private ToolStripDropDownButton tsbOpen;
		private ToolStripDropDownButton tsbSave;
		private ToolStripMenuItem miOpenFromFile;
		private ToolStripMenuItem miOpenEmbedded;
		private ToolStripMenuItem miSaveToFile;
		private ToolStripMenuItem miEmbed;

		private bool IsDirty { get; set; }

		private StyleSheet StyleSheet { get; set; }

		public StyleSheetSource Source { get; private set; }

		public string Value { get; private set; }

		/// <summary>
		/// Value may be an expression; it is evaluated through the host's expression service, and
		/// the raw Value is used when the service is missing or the result is null.
		/// </summary>
		private string EvaluatedValue
		{
			get
			{
				if (Value == null) return null;
				var ees = _designerHost.FindService<IExpressionEvaluatorService>();
				var sssEvaluated = ees?.Evaluate(Value);
				return sssEvaluated?.ToString() ?? Value;
			}
		}

		static StyleSheetEditor2()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources),
				typeof(StyleSheetResources));
		}

		/// <summary>
		/// The srcSource argument chooses how the sheet is opened, while the report's own current
		/// source and value are kept in _srcSource and _srcValue for restoring on close.
		/// </summary>
		public StyleSheetEditor2(Report report, StyleSheetSource srcSource, ExpressionInfo expr)
		{
			InitializeComponent();
			LocalizeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			_report = report;
			_srcSource = _report.StyleSheetSource;
			_srcValue = _report.StyleSheetValue;
			_designerHost = report.Site.FindService<IDesignerHost>();
			_resourceLocator = _designerHost.FindService<ResourceLocator>();
			RegisterEvents();

			var itemPropertyProvider = PropertyItemProvider.Create(report);
			_embeddedStyleSheetsDescriptor = itemPropertyProvider.GetPropertyDescriptor(nameof(Report.EmbeddedStyleSheets));

			try
			{
				// An empty expression opens with a null path, which OpenStyleSheet reports as
				// false, so the form starts with Value null and marked dirty as a new sheet.
				var stylesheetPath = ReportDesignHelpers.IsEmptyExpression(expr) ? null : expr.ToString();
				var ok = OpenStyleSheet(srcSource, stylesheetPath);
				if (!ok) Value = null;
				IsDirty = !ok;
				RefreshFormHeader();
			}
			catch
			{
				MessageBox.Show(this, StyleSheetResources.LoadErrorMessage);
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
		/// Appends the style to the sheet, the designer list and the list box together to keep all
		/// three aligned; the site name counts existing designers, so with three styles the new one
		/// is sited as "Style3".
		/// </summary>
		private void AddNewStyle()
		{
			var dlg = new NewStyleDialog2(StyleSheet);
			if (dlg.ShowDialog(this) != DialogResult.OK) return;
			var newStyle = CreateStyle(dlg.StyleName, dlg.StyleParent, dlg.StyleType);
			StyleSheet.Add(newStyle);
			IsDirty = true;
			var styleDsgnr = new StyleTypedDesigner(newStyle);
			styleDsgnr.Site = new ItemSite(() => _report.Site, styleDsgnr, "Style" + _styleDesigners.Count);
			_styleDesigners.Add(styleDsgnr);
			lbStyles.Items.Add(new StyleListItem(styleDsgnr));
			// With multi-select enabled, other selections are cleared first so only the new style
			// is selected and shown in the grid.
			lbStyles.SelectedItems.Clear();
			lbStyles.SelectedIndex = lbStyles.Items.Count - 1;
		}

		private void DeleteSelectedStyles()
		{
			if (lbStyles.SelectedItems.Count == 0) return;
			var selectedIndex = lbStyles.SelectedIndex;
			// Copied to a list before removing, because removing from the list box changes
			// SelectedItems while it is enumerated.
			var selectedStyles = lbStyles.SelectedItems.Cast<StyleListItem>().ToList();
			var caption = StyleSheetResources.DeletionConfirmHeader;
			var text = selectedStyles.Count == 1
				? string.Format(StyleSheetResources.ItemDeletionConfirmMessage, selectedStyles[0].Value.Style.Name)
				: string.Format(StyleSheetResources.ItemsDeletionConfirmMessage, selectedStyles.Count);
			if (MessageBox.Show(this, text, caption, MessageBoxButtons.OKCancel) != DialogResult.OK) return;
			IsDirty = true;
			lbStyles.BeginUpdate();
			try
			{
				foreach (var styleItem in selectedStyles)
				{
					_styleDesigners.Remove(styleItem.Value);
					StyleSheet.Remove(styleItem.Value.Style);
					lbStyles.Items.Remove(styleItem);
				}
			}
			finally
			{
				lbStyles.EndUpdate();
			}
			// Selects the style just above the lowest removed one; for items A, B, C, D with C
			// (index 2) removed, three remain and index 1 (B) is selected, while removing index 0
			// selects index 0.
			if (_styleDesigners.Count > 0) lbStyles.SelectedIndex = lbStyles.Items.Count >= selectedIndex && selectedIndex != 0 ? selectedIndex - 1 : 0;
		}

		/// <summary>
		/// Only root styles of type Text or TableOfContentLevel get 2pt padding on all four sides;
		/// styles with a parent keep what they inherit.
		/// </summary>
		private static Style CreateStyle(string styleName, Style styleParent, StyleType styleType)
		{
			var style = new Style(styleName, styleParent, styleType, false);
			if (style.ParentStyle != null)
				return style;
			if (style.Type != StyleType.Text && style.Type != StyleType.TableOfContentLevel)
				return style;
			style.PaddingLeft = "2pt";
			style.PaddingRight = "2pt";
			style.PaddingTop = "2pt";
			style.PaddingBottom = "2pt";
			return style;
		}

		/// <summary>
		/// Menu entry point: asks the user for a path or embedded name and does nothing if the
		/// dialog is cancelled.
		/// </summary>
		private void OpenStyleSheet(SourceType sourceType)
		{
			var stylesheetPath = ShowOpenDialog(sourceType);
			if (String.IsNullOrEmpty(stylesheetPath)) return;
			try
			{
				OpenStyleSheet(GetStylesheetSource(sourceType), stylesheetPath);
			}
			catch (Exception)
			{
				MessageBox.Show(StyleSheetResources.LoadErrorMessage);
			}
		}

		/// <summary>
		/// Points the report at the requested sheet, since the StyleSheetService reads the sheet
		/// from the report's source and value; an unreadable or missing sheet becomes a new empty
		/// one.
		/// </summary>
		private bool OpenStyleSheet(StyleSheetSource source, string value)
		{
			_report.StyleSheetSource = source;
			_report.StyleSheetValue = value;
			var service = new StyleSheetService(_report, _resourceLocator, _designerHost, null);
			_currentStyleSheetSourceType = GetSourceType(source, value);
			StyleSheet = ((IStyleSheetService)service).StyleSheet ?? new StyleSheet();
			// The design-time style sheet service, when present, is given the sheet being edited.
			if (_designerHost.FindService<IStyleSheetService>() is DesignStyleSheetService des)
				des.SetStyleSheet(StyleSheet);
			ReloadStyles();
			Source = source;
			Value = value;
			IsDirty = false;
			RefreshFormHeader();
			// True only for a non-blank value; the constructor uses false to treat the sheet as
			// new and unsaved.
			return !String.IsNullOrWhiteSpace(value);
		}

		/// <summary>
		/// A non-null path saves silently to that location (used by OK); a null path asks the user.
		/// Returns false when the dialog is cancelled, the type is unknown or writing throws, after
		/// showing the error.
		/// </summary>
		private bool SaveStyleSheet(SourceType sourceType, string path)
		{
			try
			{
				var value = path != null ? new StyleSheetLocation(path) : ShowSaveDialog(sourceType);
				if (value == null || String.IsNullOrEmpty(value.Value)) return false;
				switch (sourceType)
				{
					case SourceType.File:
						SaveStyleSheetToFile(value.Value);
						Value = value.Value;
						break;
					case SourceType.EmbeddedResource:
						EmbedStyleSheet(value.Value);
						Value = value.Value;
						break;
					default: return false;
				}
				// Only after a successful write do the source kind, Source and Value switch to the
				// new location.
				_currentStyleSheetSourceType = sourceType;
				Source = GetStylesheetSource(sourceType);
				IsDirty = false;
				RefreshFormHeader();
				return true;
			}
			catch (Exception exc)
			{
				ArMessageBox.Show(this, exc.Message, StyleSheetResources.SaveStyleSheetError, CommonResources.ErrorCaption, MessageBoxIcon.Error);
				return false;
			}
		}

		private void SaveStyleSheetToFile(string path)
		{
			var baseUri = _resourceLocator.BaseUri;
			using (var fs = new FileStream(baseUri != null ? new Uri(baseUri, path).LocalPath : path, FileMode.Create, FileAccess.Write))
				StyleSheet.Save(fs);
		}

		/// <summary>
		/// Changes are made inside a ComponentUpdate for the EmbeddedStyleSheets property
		/// descriptor.
		/// </summary>
		private void EmbedStyleSheet(string name)
		{
			using (new ComponentUpdate(_report, _embeddedStyleSheetsDescriptor))
			{
				var eSheet = _report.EmbeddedStyleSheets.FirstOrDefault(ess => ess.Name == name);
				// A new name adds an embedded sheet; an existing name keeps its entry and only
				// replaces its Data.
				if (eSheet == null)
				{
					eSheet = new EmbeddedStyleSheet(name, StyleSheet);
					_report.EmbeddedStyleSheets.Add(eSheet);
				}
				else
				{
					using (var ms = new MemoryStream())
					{
						StyleSheet.Save(ms);
						// The saved bytes are decoded as UTF-16 text before being stored in Data.
						eSheet.Data = Encoding.Unicode.GetString(ms.ToArray());
					}
				}
			}
		}

		private StyleSheetLocation ShowSaveDialog(SourceType sourceType)
		{
			var uis = _report.Site.FindService<IUIService>();

			switch (sourceType)
			{
				case SourceType.File:
					using (var dlg = new SaveFileDialog { Filter = StyleSheetResources.FilesFilter })
						return dlg.ShowDialog(this) == DialogResult.OK ? new StyleSheetLocation(dlg.FileName) : null;
				case SourceType.EmbeddedResource:
					// The true flag is passed here, while the open dialog passes false for the
					// same name dialog.
					using (var dlg = new StyleSheetNameDialog(_report.EmbeddedStyleSheets, true))
					{
						dlg.Text = StyleSheetResources.QueryStylesheetNameHeader;
						dlg.Message = StyleSheetResources.QueryStylesheetNameText;
						return uis.ShowDialog(dlg) == DialogResult.OK ? new StyleSheetLocation(dlg.StyleSheetName) : null;
					}
			}
			return null;
		}

		private string ShowOpenDialog(SourceType sourceType)
		{
			var uis = _report.Site.FindService<IUIService>();

			switch (sourceType)
			{
				case SourceType.File:
					using (var dlg = new OpenFileDialog { Filter = StyleSheetResources.FilesFilter })
						return dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileName : null;
				case SourceType.EmbeddedResource:
					using (var dlg = new StyleSheetNameDialog(_report.EmbeddedStyleSheets, false))
					{
						dlg.Text = StyleSheetResources.ChooseStylesheetHeader;
						dlg.Message = StyleSheetResources.ChooseStylesheetText;
						return uis.ShowDialog(dlg) == DialogResult.OK ? dlg.StyleSheetName : null;
					}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds every designer from the current sheet, siting each as "Style0", "Style1" and so
		/// on by position, then refills the list box.
		/// </summary>
		private void ReloadStyles()
		{
			_styleDesigners.Clear();
			foreach (var style in StyleSheet.Select(sourceStyle => new StyleTypedDesigner(sourceStyle)))
			{
				style.Site = new ItemSite(() => _report.Site, style, "Style" + _styleDesigners.Count);
				_styleDesigners.Add(style);
			}
			RefreshListBox();
		}

		private void RefreshListBox()
		{
			lbStyles.BeginUpdate();
			try
			{
				// Selection is cleared before the items so no stale selection points past the new
				// item count; the first style is then selected when any exist.
				lbStyles.SelectedItems.Clear();
				lbStyles.Items.Clear();
				foreach (var styleDsgnnr in _styleDesigners)
					lbStyles.Items.Add(new StyleListItem(styleDsgnnr));
				if (_styleDesigners.Count > 0) lbStyles.SelectedIndex = 0;
			}
			finally
			{
				lbStyles.EndUpdate();
			}
		}

		private void RefreshFormHeader()
		{
			var name = string.Empty;
			var suffix = string.Empty;
			var dirtyMarker = IsDirty ? "*" : string.Empty;
			var evaluatedValue = EvaluatedValue;
			switch (GetSourceType(Source, evaluatedValue))
			{
				case SourceType.File:
					// Only the file name part is shown, so a value of C:\styles\corp gives "corp".
					name = evaluatedValue != null ? new FileInfo(evaluatedValue).Name : string.Empty;
					break;
				case SourceType.EmbeddedResource:
					name = evaluatedValue ?? string.Empty;
					suffix = StyleSheetResources.EmbeddedSuffix;
					break;
			}
			// With no file or embedded name the title uses the new-sheet text, and the dirty
			// marker is an asterisk only while IsDirty is set.
			if (String.IsNullOrEmpty(name))
				name = StyleSheetResources.NewStyleSheetText;
			if (!String.IsNullOrEmpty(suffix))
				name += " " + suffix;
			Text = string.Format(StyleSheetResources.StyleSheetEditorFormHeader, name, dirtyMarker);
		}

		/// <summary>
		/// Acts only when the renamed designer is the selected item; assigning the item to its own
		/// slot makes the list box redraw it using StyleListItem.ToString, which returns the new
		/// style name.
		/// </summary>
		private void ItemNameChanged(object sender, StyleTypedDesigner.NameChangeEventArgs e)
		{
			if (!(lbStyles.SelectedItem is StyleListItem si) || (object)si.Value != (object)e.StyleTypedDesigner) return;
			lbStyles.BeginUpdate();
			lbStyles.Items[lbStyles.SelectedIndex] = lbStyles.SelectedItem;
			lbStyles.EndUpdate();
		}

		/// <summary>
		/// Any change reported by the host's component change service marks the sheet as unsaved
		/// and updates the title.
		/// </summary>
		private void ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			IsDirty = true;
			RefreshFormHeader();
		}

		#region Event handler

		/// <summary>
		/// The property grid shows a style only when exactly one is selected; a multiple selection
		/// clears the grid while Delete stays enabled.
		/// </summary>
		private void lbStyles_SelectedIndexChanged(object sender, EventArgs e)
		{
			StyleTypedDesigner styleDesigner = null;
			if (lbStyles.SelectedItems.Count == 1 && lbStyles.SelectedItem != null)
				styleDesigner = ((StyleListItem)lbStyles.SelectedItem).Value;
			propertyGrid.SelectedObject = styleDesigner;
			bDelete.Enabled = lbStyles.SelectedItems.Count > 0;
		}

		private void lbStyles_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Insert: AddNewStyle(); break;
				case Keys.Delete: DeleteSelectedStyles(); break;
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

		/// <summary>
		/// A dirty sheet is saved to its current kind and Value; when Value is null the save dialog
		/// appears, and a failed or cancelled save keeps the form open.
		/// </summary>
		private void bOk_Click(object sender, EventArgs eventArgs)
		{
			if (IsDirty)
			{
				if (!SaveStyleSheet(_currentStyleSheetSourceType, Value))
					return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Runs on every close, including Cancel, so the report always gets back the source and
		/// value it had before the editor changed them; the chosen result is left in Source and
		/// Value.
		/// </summary>
		private void StyleSheetEditorForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			UnregisterEvents();
			_report.StyleSheetSource = _srcSource;
			_report.StyleSheetValue = _srcValue;
		}

		private static void ReplaceService(Type type, IServiceContainer targetServiceContainer, IServiceProvider serviceProvider)
		{
			targetServiceContainer.RemoveService(type);
			targetServiceContainer.AddService(type, serviceProvider.GetService(type));
		}

		private static void ReplaceService(Type type, IServiceContainer targetServiceContainer, object service)
		{
			targetServiceContainer.RemoveService(type);
			targetServiceContainer.AddService(type, service);
		}

		private void RegisterEvents()
		{
			_designerHost.FindService<IComponentChangeService>().ComponentChanged += ComponentChanged;
			_styleDesigners.ItemNameChanged += ItemNameChanged;
		}

		private void UnregisterEvents()
		{
			_designerHost.FindService<IComponentChangeService>().ComponentChanged -= ComponentChanged;
			_styleDesigners.ItemNameChanged -= ItemNameChanged;
		}
		#endregion Event handler

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout from resources; the list box allows extended multi-select, Cancel
		/// closes through its DialogResult, and OK goes through bOk_Click.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(StyleSheetEditor2));
			panelMain = new Panel();
			propertyGrid = new PropertyGrid();
			panelMiddle = new Panel();
			panelStyles = new Panel();
			lbStyles = new ListBox();
			panelStylesButtons = new Panel();
			bDelete = new Button();
			bAdd = new Button();
			panelBottom = new Panel();
			bCancel = new Button();
			bOk = new Button();
			toolStrip = new ToolStrip();
			tsbOpen = new ToolStripDropDownButton();
			miOpenFromFile = new ToolStripMenuItem();
			miOpenEmbedded = new ToolStripMenuItem();
			tsbSave = new ToolStripDropDownButton();
			miSaveToFile = new ToolStripMenuItem();
			miEmbed = new ToolStripMenuItem();
			panelMain.SuspendLayout();
			panelStyles.SuspendLayout();
			panelStylesButtons.SuspendLayout();
			panelBottom.SuspendLayout();
			toolStrip.SuspendLayout();
			SuspendLayout();
			// panelMain
			resources.ApplyResources(panelMain, "panelMain");
			panelMain.Controls.Add(propertyGrid);
			panelMain.Controls.Add(panelMiddle);
			panelMain.Controls.Add(panelStyles);
			panelMain.Controls.Add(panelBottom);
			panelMain.Name = "panelMain";
			// propertyGrid
			propertyGrid.CommandsVisibleIfAvailable = false;
			resources.ApplyResources(propertyGrid, "propertyGrid");
			propertyGrid.Name = "propertyGrid";
			// panelMiddle
			resources.ApplyResources(panelMiddle, "panelMiddle");
			panelMiddle.Name = "panelMiddle";
			// panelStyles
			panelStyles.Controls.Add(lbStyles);
			panelStyles.Controls.Add(panelStylesButtons);
			resources.ApplyResources(panelStyles, "panelStyles");
			panelStyles.Name = "panelStyles";
			// lbStyles
			resources.ApplyResources(lbStyles, "lbStyles");
			lbStyles.FormattingEnabled = true;
			lbStyles.Name = "lbStyles";
			lbStyles.SelectionMode = SelectionMode.MultiExtended;
			lbStyles.SelectedIndexChanged += lbStyles_SelectedIndexChanged;
			lbStyles.KeyDown += lbStyles_KeyDown;
			// panelStylesButtons
			panelStylesButtons.Controls.Add(bDelete);
			panelStylesButtons.Controls.Add(bAdd);
			resources.ApplyResources(panelStylesButtons, "panelStylesButtons");
			panelStylesButtons.Name = "panelStylesButtons";
			// bDelete
			resources.ApplyResources(bDelete, "bDelete");
			bDelete.Name = "bDelete";
			bDelete.UseVisualStyleBackColor = true;
			bDelete.Click += bDelete_Click;
			// bAdd
			resources.ApplyResources(bAdd, "bAdd");
			bAdd.Name = "bAdd";
			bAdd.UseVisualStyleBackColor = true;
			bAdd.Click += bAdd_Click;
			// panelBottom
			panelBottom.Controls.Add(bCancel);
			panelBottom.Controls.Add(bOk);
			resources.ApplyResources(panelBottom, "panelBottom");
			panelBottom.Name = "panelBottom";
			// bCancel
			resources.ApplyResources(bCancel, "bCancel");
			bCancel.DialogResult = DialogResult.Cancel;
			bCancel.Name = "bCancel";
			bCancel.UseVisualStyleBackColor = true;
			// bOk
			resources.ApplyResources(bOk, "bOk");
			bOk.Name = "bOk";
			bOk.UseVisualStyleBackColor = true;
			bOk.Click += bOk_Click;
			// toolStrip
			toolStrip.Items.AddRange(new ToolStripItem[] { tsbOpen, tsbSave });
			resources.ApplyResources(toolStrip, "toolStrip");
			toolStrip.Name = "toolStrip";
			// tsbOpen
			tsbOpen.DisplayStyle = ToolStripItemDisplayStyle.Image;
			tsbOpen.DropDownItems.AddRange(new ToolStripItem[] { miOpenFromFile, miOpenEmbedded });
			resources.ApplyResources(tsbOpen, "tsbOpen");
			tsbOpen.Name = "tsbOpen";
			// miOpenFromFile
			miOpenFromFile.Name = "miOpenFromFile";
			resources.ApplyResources(miOpenFromFile, "miOpenFromFile");
			miOpenFromFile.Click += miOpenFromFile_Click;
			// miOpenEmbedded
			miOpenEmbedded.Name = "miOpenEmbedded";
			resources.ApplyResources(miOpenEmbedded, "miOpenEmbedded");
			miOpenEmbedded.Click += miOpenEmbedded_Click;
			// tsbSave
			tsbSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
			tsbSave.DropDownItems.AddRange(new ToolStripItem[] { miSaveToFile, miEmbed });
			resources.ApplyResources(tsbSave, "tsbSave");
			tsbSave.Name = "tsbSave";
			// miSaveToFile
			miSaveToFile.Name = "miSaveToFile";
			resources.ApplyResources(miSaveToFile, "miSaveToFile");
			miSaveToFile.Click += miSaveToFile_Click;
			// miEmbed
			miEmbed.Name = "miEmbed";
			resources.ApplyResources(miEmbed, "miEmbed");
			miEmbed.Click += miEmbed_Click;
			// form
			AcceptButton = bOk;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = bCancel;
			Controls.Add(panelMain);
			Controls.Add(toolStrip);
			MinimizeBox = false;
			Name = "StyleSheetEditorForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosed += StyleSheetEditorForm_FormClosed;
			panelMain.ResumeLayout(false);
			panelStyles.ResumeLayout(false);
			panelStylesButtons.ResumeLayout(false);
			panelBottom.ResumeLayout(false);
			toolStrip.ResumeLayout(false);
			toolStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#region Helpers

		/// <summary>
		/// List box entry that holds a style designer and displays its style name.
		/// </summary>
		private class StyleListItem
		{
			private readonly StyleTypedDesigner _value;

			public StyleTypedDesigner Value
			{
				get { return _value; }
			}

			public StyleListItem(StyleTypedDesigner value)
			{
				_value = value;
			}

			public override string ToString()
			{
				return Value.Style.Name;
			}
		}


		private SourceType GetSourceType(StyleSheetSource source, string value)
		{
			if (source == StyleSheetSource.Embedded) return SourceType.EmbeddedResource;
			Uri.TryCreate(_resourceLocator.BaseUri, value, out var _);
			return SourceType.File;
		}

		/// <summary>
		/// The file kind maps to the External source; only EmbeddedResource maps to Embedded.
		/// </summary>
		private static StyleSheetSource GetStylesheetSource(SourceType sourceType)
		{
			return sourceType == SourceType.EmbeddedResource ? StyleSheetSource.Embedded : StyleSheetSource.External;
		}
		private enum SourceType
		{
			File,
			EmbeddedResource
		}

		/// <summary>
		/// Result of a save dialog, holding the chosen file path or embedded name in Value.
		/// </summary>
		private class StyleSheetLocation
		{
			public string Value { get; private set; }
			public string Descriprion { get; private set; }

			public StyleSheetLocation(string value, string description = "")
			{
				Value = value;
				Descriprion = description;
			}
		}

		#endregion
	}
}
