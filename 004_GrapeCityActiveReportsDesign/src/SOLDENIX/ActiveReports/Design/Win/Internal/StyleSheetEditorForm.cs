/*
 * Hosts a modal editor for a report's style sheet. The sheet can be loaded from a file or from one
 * of the report's embedded style sheets, its styles edited through a list box and property grid,
 * and the result saved back to either place. Loading works by writing the source and value onto
 * the report and letting a StyleSheetService read them. The constructor saves the report's
 * original pair and FormClosed restores it, so browsing other sheets does not change the report.
 * IsDirty is set by add, delete and component-change events and cleared by open and save, and OK
 * saves first while it is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering;
using System.Text;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	partial class StyleSheetEditorForm : Form
	{
		/// <summary>
		/// Wraps a designer so the list box shows each entry by its style name through ToString.
		/// </summary>
		private class DesignerListItem
		{
			public DesignerListItem(StyleTypedDesigner value)
			{
				Value = value;
			}

			public StyleTypedDesigner Value { get; }

			public override string ToString()
			{
				return Value.Style.Name;
			}
		}

		private partial class SourceChoice
		{
			/// <summary>
			/// Pairs a chosen name with an optional description, which defaults to empty.
			/// </summary>
			public SourceChoice(string item, string description = "")
			{
				Value = item;
				Descriprion = description;
			}
		}

		/// <summary>
		/// Value may be an expression, so it is evaluated through the host's evaluator service for
		/// display. If that service is missing or yields null, the raw Value is returned, and a
		/// null Value gives null.
		/// </summary>
		private string EvaluatedValue
		{
			get
			{
				if (Value == null)
					return null;
				var evaluator = _designerHost.GetService<IExpressionEvaluatorService>();
				var evaled = evaluator?.Evaluate(Value);
				return evaled != null ? evaled.ToString() : Value;
			}
		}

		/// <summary>
		/// Runs once before the first instance and links StyleSheetResources into CommonResources
		/// through EmbeddedResourceManager, before LocalizeComponent reads any text.
		/// </summary>
		static StyleSheetEditorForm()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(CommonResources), typeof(StyleSheetResources));
		}

		public StyleSheetEditorForm(Report report, StyleSheetSource defaultSource, ExpressionInfo defaultValue)
		{
			_styleDesigners = new StyleTypedDesignerList();
			InitializeComponent();
			LocalizeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			_report = report;
			// The report's current source and value are kept here because OpenStyleSheet
			// overwrites them on the report; FormClosed writes them back.
			_srcSource = _report.StyleSheetSource;
			_srcValue = (string)_report.StyleSheetValue;
			_designerHost = report.Site.GetService<IDesignerHost>();
			_resourceLocator = _designerHost.GetService<ResourceLocator>();
			RegisterEvents();
			PropertyItemProvider propertyItemProvider = PropertyItemProvider.Create(report);
			_embeddedStyleSheetsDescriptor = propertyItemProvider.GetPropertyDescriptor("EmbeddedStyleSheets");
			try
			{                
				// An empty default expression counts as no value, so OpenStyleSheet returns false
				// and the sheet opens as new and dirty. OK will then ask where to save it.
				string predefined = DesignerUtilities.IsEmptyExpression(defaultValue) ? null : defaultValue.ToString();
				var opened = OpenStyleSheet(defaultSource, predefined);
				if (!opened)
					Value = null;
				IsDirty = !opened;
				RefreshFormHeader();
			}
			catch
			{
				MessageBox.Show(this, StyleSheetResources.LoadErrorMessage);
				// If loading fails, the error is reported and the current Source is reopened with
				// no value, so the editor still starts with a usable sheet.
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
		/// Does nothing if the name dialog is cancelled. Otherwise the new style is added to both
		/// the sheet and the designer list, and the list selection is moved to it alone.
		/// </summary>
		private void AddNewStyle()
		{
			var styleSheetEditor = new NewStyleDialog(StyleSheet);
			if (styleSheetEditor.ShowDialog(this) != DialogResult.OK)
				return;
			var newStyle = CreateStyle(styleSheetEditor.StyleName, styleSheetEditor.StyleParent, styleSheetEditor.StyleType);
			StyleSheet.Add(newStyle);
			IsDirty = true;
			var styleDesigner = new StyleTypedDesigner(newStyle);
			// The site name comes from the designer count before adding, so the fourth designer
			// gets "Style3".
			styleDesigner.Site = new ItemSite(() => _report.Site, styleDesigner, $"Style{_styleDesigners.Count}");
			_styleDesigners.Add(styleDesigner);
			lbStyles.Items.Add(new DesignerListItem(styleDesigner));
			lbStyles.SelectedItems.Clear();
			lbStyles.SelectedIndex = lbStyles.Items.Count - 1;
		}

		private void DeleteSelectedStyles()
		{
			if (lbStyles.SelectedItems.Count == 0)
				return;
			// Holds the first selected index, used to pick a neighbour once the deletion is done.
			int indexCache = lbStyles.SelectedIndex;
			var selectedItems = lbStyles.SelectedItems.Cast<DesignerListItem>().ToList();
			var caption = StyleSheetResources.DeletionConfirmHeader;
			var message = selectedItems.Count == 1 ?
				string.Format(StyleSheetResources.ItemDeletionConfirmMessage, selectedItems[0].Value.Style.Name) :
				string.Format(StyleSheetResources.ItemsDeletionConfirmMessage, selectedItems.Count);
			if (MessageBox.Show(this, message, caption, MessageBoxButtons.OKCancel) != DialogResult.OK)
				return;
			IsDirty = true;
			lbStyles.BeginUpdate();
			try
			{
				foreach (var selectedItem in selectedItems)
				{
					_styleDesigners.Remove(selectedItem.Value);
					StyleSheet.Remove(selectedItem.Value.Style);
					lbStyles.Items.Remove(selectedItem);
				}
			}
			finally
			{
				lbStyles.EndUpdate();
			}
			if (_styleDesigners.Count > 0)
			{
				// Selects the item before the old first selection, or the first item. For example,
				// with five styles and index 3 deleted, four remain and 4 >= 3, so index 2 is
				// selected; if index 0 was deleted, index 0 is selected.
				lbStyles.SelectedIndex = lbStyles.Items.Count >= indexCache && indexCache != 0 ? indexCache - 1 : 0;
			}
		}

		/// <summary>
		/// Only root Paragraph or Run styles get 2pt padding on every side. Styles with a parent,
		/// or of other types, are returned without padding.
		/// </summary>
		private static Style CreateStyle(string name, Style parentStyle, StyleType type)
		{
			var newStyle = new Style(name, parentStyle, type, false);
			if (newStyle.ParentStyle != null)
				return newStyle;
			if (newStyle.Type != StyleType.Paragraph &&
				newStyle.Type != StyleType.Run)
				return newStyle;
			newStyle.PaddingLeft = "2pt";
			newStyle.PaddingRight = "2pt";
			newStyle.PaddingTop = "2pt";
			newStyle.PaddingBottom = "2pt";
			return newStyle;
		}

		/// <summary>
		/// Asks for a file or embedded name and does nothing if the dialog is cancelled; a load
		/// error is shown instead of being thrown.
		/// </summary>
		private void OpenStyleSheet(SourceType source)
		{
			string value = ShowOpenDialog(source);
			if (string.IsNullOrEmpty(value))
				return;
			try
			{
				OpenStyleSheet(GetStylesheetSource(source), value);
			}
			catch (Exception)
			{
				MessageBox.Show(StyleSheetResources.LoadErrorMessage);
			}
		}

		/// <summary>
		/// Pushes the source and value onto the report so a fresh StyleSheetService loads that
		/// sheet; a missing sheet becomes an empty StyleSheet. The sheet is also handed to the
		/// host's StyleSheetDesignerService when it is registered as IStyleSheetService. Returns
		/// true only for a non-blank value.
		/// </summary>
		private bool OpenStyleSheet(StyleSheetSource source, string value)
		{
			_report.StyleSheetSource = source;
			_report.StyleSheetValue = value;
			var service = new StyleSheetService(_report, _resourceLocator, _designerHost, null);
			_currentStyleSheetSourceType = GetSourceType(source, value);
			StyleSheet = ((IStyleSheetService)service).StyleSheet ?? new StyleSheet();
			var service1 = _designerHost.GetService<IStyleSheetService>() as StyleSheetDesignerService;
			if (service1 != null)
				service1.SetStyleSheet(StyleSheet);
			ReloadStyles();
			Source = source;
			Value = value;
			IsDirty = false;
			RefreshFormHeader();
			return !string.IsNullOrWhiteSpace(value);
		}

		/// <summary>
		/// A null value means the target name is asked for by dialog; otherwise the given name is
		/// reused. Returns false on cancel, on a source other than File or EmbeddedResource, or on
		/// an exception, which is shown in an error box. On success the source, Value and header
		/// are updated and the dirty flag is cleared.
		/// </summary>
		private bool SaveStyleSheet(SourceType source, string value)
		{
			try
			{
				var name = value == null ? ShowSaveDialog(source) : new SourceChoice(value);
				if (name == null || string.IsNullOrEmpty(name.Value))
					return false;
				switch (source)
				{
					case SourceType.File:
						{
							SaveStyleSheetToFile(name.Value);
							Value = name.Value;
							break;
						}
					case SourceType.EmbeddedResource:
						{
							EmbedStyleSheet(name.Value);
							Value = name.Value;
							break;
						}
					default:
						return false;
				}
				_currentStyleSheetSourceType = source;
				Source = GetStylesheetSource(source);
				IsDirty = false;
				RefreshFormHeader();
				return true;
			}
			catch (Exception e)
			{
				ArMessageBox.Show(this, e.Message, StyleSheetResources.SaveStyleSheetError, CommonResources.ErrorCaption,
					MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// A relative name is resolved against the locator's base URI, so it is written beside the
		/// report; an absolute path stays unchanged. FileMode.Create overwrites an existing file.
		/// </summary>
		private void SaveStyleSheetToFile(string fileName)
		{
			Uri baseUri = _resourceLocator.BaseUri;
			string str = baseUri != null ? new Uri(baseUri, fileName).LocalPath : fileName;
			using (FileStream fileStream = new FileStream(str, FileMode.Create, FileAccess.Write))
				StyleSheet.Save(fileStream);
		}

		/// <summary>
		/// The change runs inside a ComponentUpdate scope for the EmbeddedStyleSheets property. An
		/// entry with the same name has its Data replaced by the serialized sheet decoded as
		/// UTF-16; otherwise a new entry is added.
		/// </summary>
		private void EmbedStyleSheet(string name)
		{
			using (new ComponentUpdate(_report, _embeddedStyleSheetsDescriptor))
			{
				var ess = _report.EmbeddedStyleSheets.FirstOrDefault(b => b.Name == name);
				if (ess == null)
				{
					ess = new EmbeddedStyleSheet(name, StyleSheet);
					_report.EmbeddedStyleSheets.Add(ess);
				}
				else
				{
					using (var ms = new MemoryStream())
					{
						StyleSheet.Save(ms);
						ess.Data = Encoding.Unicode.GetString(ms.ToArray());
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the dialog is cancelled or the source type is unknown. The embedded
		/// name dialog is created with true here, unlike the open dialog.
		/// </summary>
		private SourceChoice ShowSaveDialog(SourceType source)
		{
			var uiService = _report.Site.GetService<IUIService>();
			switch (source)
			{
				case SourceType.File:
					{
						using (var sfd = new SaveFileDialog { Filter = StyleSheetResources.FilesFilter })
						{
							return sfd.ShowDialog(this) != DialogResult.OK ? null : new SourceChoice(sfd.FileName);
						}
					}
				case SourceType.EmbeddedResource:
					{
						using (var dlg = new StyleSheetNameDialog(_report.EmbeddedStyleSheets, true)
						{
							Text = StyleSheetResources.QueryStylesheetNameHeader,
							Message = StyleSheetResources.QueryStylesheetNameText
						})
						{
							return uiService.ShowDialog(dlg) != DialogResult.OK ? null : new SourceChoice(dlg.StyleSheetName);
						}
					}
				default:
					return null;
			}
		}

		/// <summary>
		/// Same choices as ShowSaveDialog, but returns the picked file name or embedded name as a
		/// plain string.
		/// </summary>
		private string ShowOpenDialog(SourceType source)
		{
			var uiService = _report.Site.GetService<IUIService>();
			switch (source)
			{
				case SourceType.File:
					{
						using (var sfd = new OpenFileDialog { Filter = StyleSheetResources.FilesFilter })
						{
							return sfd.ShowDialog(this) != DialogResult.OK ? null : sfd.FileName;
						}
					}
				case SourceType.EmbeddedResource:
					{
						using (var dlg = new StyleSheetNameDialog(_report.EmbeddedStyleSheets, false)
						{
							Text = StyleSheetResources.ChooseStylesheetHeader,
							Message = StyleSheetResources.ChooseStylesheetText
						})
						{
							return uiService.ShowDialog(dlg) != DialogResult.OK ? null : dlg.StyleSheetName;
						}
					}
			default:
					return null;
			}
		}

		/// <summary>
		/// Rebuilds the designers from the current sheet in order, naming their sites Style0,
		/// Style1 and so on, then repopulates the list.
		/// </summary>
		private void ReloadStyles()
		{
			_styleDesigners.Clear();
			foreach (var styleDesigner in StyleSheet.Select(a => new StyleTypedDesigner(a)))
			{
				styleDesigner.Site = new ItemSite(() => _report.Site, styleDesigner, $"Style{_styleDesigners.Count}");
				_styleDesigners.Add(styleDesigner);
			}
			RefreshListBox();
		}

		/// <summary>
		/// BeginUpdate and EndUpdate keep the list from redrawing while it is rebuilt; the first
		/// style is selected if any exist.
		/// </summary>
		private void RefreshListBox()
		{
			lbStyles.BeginUpdate();
			try
			{
				lbStyles.SelectedItems.Clear();
				lbStyles.Items.Clear();
				foreach (var item in _styleDesigners)
					lbStyles.Items.Add(new DesignerListItem(item));
				if (_styleDesigners.Count > 0)
					lbStyles.SelectedIndex = 0;
			}
			finally
			{
				lbStyles.EndUpdate();
			}
		}

		/// <summary>
		/// The title shows the sheet name followed by "*" while dirty. A file shows only its name,
		/// so "C:\dir\a.xml" displays "a.xml". An embedded sheet shows its name plus a suffix, and
		/// a missing name shows the new-sheet text.
		/// </summary>
		private void RefreshFormHeader()
		{
			string sourceDisplay = string.Empty;
			string sourceSuffix = string.Empty;
			string isDirtySuffix = IsDirty ? "*" : string.Empty;
			string evaluatedValue = EvaluatedValue;
			switch (GetSourceType(Source, evaluatedValue))
			{
				case SourceType.File:
					sourceDisplay = evaluatedValue != null ? new FileInfo(evaluatedValue).Name : string.Empty;
					break;
				case SourceType.EmbeddedResource:
					sourceDisplay = evaluatedValue ?? string.Empty;
					sourceSuffix = StyleSheetResources.EmbeddedSuffix;
					break;
			}
			if (string.IsNullOrEmpty(sourceDisplay))
				sourceDisplay = StyleSheetResources.NewStyleSheetText;
			if (!string.IsNullOrEmpty(sourceSuffix))
				sourceDisplay += " " + sourceSuffix;
			Text = string.Format(StyleSheetResources.StyleSheetEditorFormHeader, sourceDisplay, isDirtySuffix);
		}

		/// <summary>
		/// Reassigning the same item to its own slot makes the list box read ToString again, so a
		/// rename shows at once. This happens only when the renamed designer is the selected one.
		/// </summary>
		private void ItemNameChanged(object sender, StyleTypedDesigner.NameChangeEventArgs e)
		{
			var selectedItem = lbStyles.SelectedItem as DesignerListItem;
			if (selectedItem == null || selectedItem.Value != e.StyleTypedDesigner)
				return;
			lbStyles.BeginUpdate();
			lbStyles.Items[lbStyles.SelectedIndex] = lbStyles.SelectedItem;
			lbStyles.EndUpdate();
		}

		/// <summary>
		/// Any change the host reports, including property grid edits, marks the sheet as modified.
		/// </summary>
		private void ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			IsDirty = true;
			RefreshFormHeader();
		}

		/// <summary>
		/// The grid edits only a single selection; a multiple or empty selection clears it. Delete
		/// stays enabled for one or more selected items.
		/// </summary>
		private void lbStyles_SelectedIndexChanged(object sender, EventArgs e)
		{
			StyleTypedDesigner selectedDesigner = null;
			if (lbStyles.SelectedItems.Count == 1 && lbStyles.SelectedItem != null)
				selectedDesigner = ((DesignerListItem)lbStyles.SelectedItem).Value;
			propertyGrid.SelectedObject = selectedDesigner;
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
		/// When there are changes, they are saved to the current source and value. If Value is null
		/// the user is asked for a target, and a failed or cancelled save keeps the form open.
		/// </summary>
		private void bOk_Click(object sender, EventArgs e)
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
		/// Handlers are removed so the host's change service stops calling this form, and the
		/// report gets back the source and value it had before the editor opened.
		/// </summary>
		private void StyleSheetEditorForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			UnregisterEvents();
			_report.StyleSheetSource = _srcSource;
			_report.StyleSheetValue = _srcValue;
		}

		/// <summary>
		/// Replaces any registration of serviceType in the container with the instance that the
		/// other provider returns for that type.
		/// </summary>
		private static void ReplaceService(Type serviceType, IServiceContainer container, IServiceProvider provider)
		{
			container.RemoveService(serviceType);
			container.AddService(serviceType, provider.GetService(serviceType));
		}

		/// <summary>
		/// Same replacement, but uses an instance supplied directly.
		/// </summary>
		private static void ReplaceService(Type serviceType, IServiceContainer container, object serviceInstance)
		{
			container.RemoveService(serviceType);
			container.AddService(serviceType, serviceInstance);
		}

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

		/// <summary>
		/// An embedded source gives EmbeddedResource; any other source gives File, whatever the
		/// value.
		/// </summary>
		private SourceType GetSourceType(StyleSheetSource styleSheetSource, string styleSheetValue)
		{
			if (styleSheetSource == StyleSheetSource.Embedded)
				return SourceType.EmbeddedResource;
			Uri result;
			Uri.TryCreate(_resourceLocator.BaseUri, styleSheetValue, out result);
			return SourceType.File;
		}

		/// <summary>
		/// Maps EmbeddedResource to Embedded and every other type to External.
		/// </summary>
		private static StyleSheetSource GetStylesheetSource(SourceType sourceType)
		{
			return sourceType == SourceType.EmbeddedResource ? StyleSheetSource.Embedded : StyleSheetSource.External;
		}

		/// <summary>
		/// Disposes designer-created components before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
