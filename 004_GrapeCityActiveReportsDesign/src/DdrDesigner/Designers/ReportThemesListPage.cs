/*
 * Designer page that edits a report's list of theme references, each a file path or an expression,
 * shown in a list box. An editable combo edits the selected entry, and a toolbar creates or edits
 * theme files. For a merged report, the constructor loads the master report's themes, and those
 * entries are treated as read-only. Selection changes flow through OnSelectedReportThemeChanged,
 * which syncs the editor text and raises the change events. BeginUpdate/EndUpdate keep a nesting
 * counter that defers those events until the outermost update ends, while _internalChange stops
 * re-entrant handling when the page writes to its own controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
   internal sealed partial class ReportThemesListPage : ReportPageBase, ISortableCollectionWithAddEditor
   {
      /// <summary>
      /// Backing delegate for SelectedReportThemeChanged, combined and removed by the custom
      /// accessors below.
      /// </summary>
      private event EventHandler _selectedReportThemeChanged;

      public ReportThemesListPage(ReportDesigner designer)
         : base(designer)
      {
         // -1 means no selection is pending. SetInitialValues sets it to 0 for a non-empty Themes
         // list, and the binding-context handler applies it once the list box has items.
         _indexToSelect = -1;
         // Starts empty so IsEditableTheme also works for reports that are not merged.
         masterThemes = new ExpressionInfoCollection();
         if (designer.Report.IsMerged)
         {
            var masterPath = designer.Report.MasterReport;
            // When the report has been saved, the master reference is resolved against the
            // report's directory; otherwise it is used as given.
            if (!string.IsNullOrEmpty(designer.DocData.Path))
               masterPath = Path.Combine(new FileInfo(designer.DocData.Path).Directory.FullName, designer.Report.MasterReport);
            // Falls back to a DefaultResourceLocator when the site offers no ResourceLocator.
            masterThemes = GetMasterReportThemes(masterPath, (designer.Site?.GetService(typeof(ResourceLocator)) as ResourceLocator) ?? new DefaultResourceLocator());
         }
         // SetInitialValues creates ReportThemes before the controls exist. BindListBox returns
         // early while the list box is null, so it runs again after InitializeComponent.
         SetInitialValues();
         InitializeComponent();
         BindListBox();
      }

      /// <summary>
      /// An empty path, a failure while locating the resource, or a null stream all surface as
      /// MasterReportNotFoundException. A non-seekable stream is first buffered into a MemoryStream
      /// and rewound, then the report is parsed and its Themes collection returned.
      /// </summary>
      private ExpressionInfoCollection GetMasterReportThemes(string masterReport, ResourceLocator resourceLocator)
      {
         if (String.IsNullOrEmpty(masterReport))
            throw new MasterReportNotFoundException();
         Stream stream = null;
         try
         {
            var resourceIdentity = new ResourceInfo(masterReport, ResourceType.Report);
            var temp = resourceLocator.GetResource(resourceIdentity);
            stream = temp.Value;
            if (stream != null && !stream.CanSeek)
            {
               var seekableStream = new MemoryStream();
               stream.CopyTo(seekableStream);
               seekableStream.Position = 0;
               stream = seekableStream;
            }
         }
         catch (Exception)
         {
            throw new MasterReportNotFoundException();
         }
         if (stream == null)
            throw new MasterReportNotFoundException();
         var streamReader = new StreamReader(stream);
         var masterReporLoader = new PageReport();
         masterReporLoader.Load(streamReader);
         return masterReporLoader.Report.Themes;
      }


      private void OnValueEdited(object sender, EventArgs e)
      {
         SetValue(_valueEditor.Text);
      }

      /// <summary>
      /// Combo index 0 opens the expression editor and index 1 a file picker. ResetValue runs first
      /// so the command entry is cleared and the last committed text restored. The update pair
      /// defers theme-changed events, and the finally block still runs on the early returns.
      /// </summary>
      private void OnValueEditorSelected(object sender, EventArgs e)
      {
         if (_internalChange || _valueEditor.SelectedIndex < 0)
            return;

         BeginUpdate();
         _valueEditor.BeginUpdate();

         try
         {
            int sInd = _valueEditor.SelectedIndex;
            ResetValue();

            switch (sInd)
            {
               case 0:
                  EditExpression();
                  return;
               case 1:
                  LoadFromFile();
                  return;
            }
         }
         finally
         {
            _valueEditor.EndUpdate();
            EndUpdate();
         }
      }

      /// <summary>
      /// The dialog is seeded with the selected theme. OK stores the edited expression; any other
      /// result restores the previous text. IUIService shows the dialog when available, otherwise
      /// it is shown modally over this page.
      /// </summary>
      private void EditExpression()
      {
         if (!(ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
            return;

         var frm = new Tools.ExpressionForm(designerHost);
         frm.Expression = this.SelectedReportTheme;
         frm.StartPosition = FormStartPosition.CenterParent;

         var uiService = designerHost.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
         var dialogResult = uiService != null ? uiService.ShowDialog(frm) : frm.ShowDialog(this);

         if (dialogResult == DialogResult.OK)
            SetValue(frm.Expression);
         else
            ResetValue();
      }

      private void LoadFromFile()
      {
         using (var selectFileDialog = new OpenFileDialog() { Filter = CommonSmartPanel.ThemeFileFilter })
         {
            // The chosen file is stored relative to the report's folder when the report has been
            // saved.
            if (selectFileDialog.ShowDialog() == DialogResult.OK && File.Exists(selectFileDialog.FileName))
               SetValue(GetRelativePath(selectFileDialog.FileName));
            else
               ResetValue();
         }
      }

      /// <summary>
      /// Clears the combo selection and puts back the last committed value, with _internalChange
      /// set so the resulting control events do not re-enter. It is skipped when no combo entry is
      /// selected.
      /// </summary>
      private void ResetValue()
      {
         if (_internalChange || _valueEditor.SelectedIndex < 0)
            return;

         _internalChange = true;

         _valueEditor.SelectedIndex = -1;
         _valueEditor.Text = _lastValue;

         _internalChange = false;
      }

      /// <summary>
      /// Drops any combo command selection without triggering its handler, then writes the value
      /// into the selected list entry.
      /// </summary>
      private void SetValue(String value)
      {
         if (_internalChange)
            return;

         if (_valueEditor.SelectedIndex >= 0)
         {
            _internalChange = true;
            _valueEditor.SelectedIndex = -1;
            _internalChange = false;
         }

         UpdateSelectedItem(value);
      }

      /// <summary>
      /// No-op when no list entry is selected or the value is unchanged. The caret position is
      /// saved before the replace and restored after refocusing, so typing continues where it was.
      /// </summary>
      private void UpdateSelectedItem(String value)
      {
         if (_internalChange || _listThemes.SelectedIndex < 0 || SelectedReportTheme == value)
            return;

         _listThemes.BeginUpdate();
         var start = _valueEditor.SelectionStart;

         try
         {
            ReportThemes.Replace(_listThemes.SelectedIndex, value);
         }
         finally
         {
            _listThemes.EndUpdate();
         }

         _valueEditor.Focus();

         _valueEditor.SelectionStart = start;
         _valueEditor.SelectionLength = 0;
      }

      private void ListThemesDoubleClick(object sender, EventArgs e)
      {
         EditCurrentTheme();
      }

      private void CollectionToolbarItemCommand(ToolbarEx toolbar, ToolbarEx.ItemCommandArgs args)
      {
         if (args.Item == _newThemeButton)
            NewTheme();

         if (args.Item == _editThemeButton)
            EditCurrentTheme();
      }

      /// <summary>
      /// When the first listed theme file exists, the editor is pre-filled with it. After OK, the
      /// user picks a save location. The saved file is added and selected unless an equal relative
      /// path is already listed.
      /// </summary>
      private void NewTheme()
      {
         using (var frm = new ThemeEditorForm(ServiceProvider))
         {
            if (ReportThemes.Count > 0 && File.Exists(GetAbsolutePath(ReportThemes[0])))
            {
               var file = new FileInfo(GetAbsolutePath(ReportThemes[0]));
               frm.Theme = XmlThemeReader.ReadTheme(file);
            }

            if (frm.ShowDialog(this) == DialogResult.OK)
            {
               var saved = Save(fi => XmlThemeWriter.WriteTheme(frm.Theme, fi), null, CommonSmartPanel.ThemeFileFilter);

               if (saved != null)
               {
                  var newItem = GetRelativePath(saved.FullName);
                  if (!ReportThemes.Contains(newItem))
                  {
                     ReportThemes.Add(newItem);
                     _listThemes.SelectedIndex = -1;
                     _listThemes.SelectedItem = newItem;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Master-report themes are skipped. If the entry is not an existing file (empty, containing
      /// invalid path characters, or missing), an expression opens the expression editor and
      /// anything else prompts for a replacement file.
      /// </summary>
      private void EditCurrentTheme()
      {
         var currentReportTheme = this.SelectedReportTheme;
         if (!IsEditableTheme)
            return;
         try
         {
            using (var frm = new ThemeEditorForm(ServiceProvider))
            {

               var invalidChars = System.IO.Path.GetInvalidPathChars();
               FileInfo file = null;

               if (!string.IsNullOrEmpty(currentReportTheme) && !currentReportTheme.Any(a => invalidChars.Contains(a)))
                  file = new FileInfo(GetAbsolutePath(currentReportTheme));

               if (file == null || !file.Exists)
               {
                  if (ExpressionInfo.Parse(currentReportTheme).IsExpression)
                     EditExpression();
                  else
                     ReplaceCurrentThemeWithValid();
                  return;
               }

               frm.Theme = XmlThemeReader.ReadTheme(file);

               // Saves only when the user confirmed and actually changed something. The theme
               // cache is refreshed under the original path. If the theme was saved under a
               // different name, the entry is replaced at the same index, or simply removed if
               // that name is already listed.
               if (frm.ShowDialog(this) == DialogResult.OK && frm.IsDirty)
               {
                  var saved = Save(fi => XmlThemeWriter.WriteTheme(frm.Theme, fi), file, CommonSmartPanel.ThemeFileFilter);
                  if (saved == null)
                     return;

                  var themeSource = ServiceProvider.GetService(typeof(ITheme)) as IInternalTheme;
                  themeSource.UpdateThemeInCache(file.FullName, frm.Theme);

                  int selected = _listThemes.SelectedIndex;
                  using (new ComponentUpdate(ReportThemes.Report, ReportThemes.PropertyDescriptor))
                  {
                     if (saved.FullName != file.FullName)
                     {
                        var renamed = GetRelativePath(saved.FullName);
                        ReportThemes.RemoveAt(selected);
                        if (!ReportThemes.Contains(renamed))
                           ReportThemes.Insert(selected, renamed);
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Any exception raised while editing is reported to the user as a warning instead of
            // propagating.
            MessageBox.Show(this, ex.Message, CommonResources.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
         }
      }


      /// <summary>
      /// After the invalid-theme notice, the user picks a file. The broken entry is removed, and
      /// the pick is appended at the end of the list (not at the old index) unless it is already
      /// present, then selected.
      /// </summary>
      private void ReplaceCurrentThemeWithValid()
      {
         if (MessageBox.Show(CommonResources.InvalidThemeFileText, CommonResources.InvalidThemeFileCaption, MessageBoxButtons.OK) == DialogResult.OK)
         {
            using (var ofd = new OpenFileDialog())
            {
               if (ofd.ShowDialog() == DialogResult.OK)
               {
                  var selected = _listThemes.SelectedIndex;
                  using (new ComponentUpdate(ReportThemes.Report, ReportThemes.PropertyDescriptor))
                  {
                     var newLink = GetRelativePath(ofd.FileName);
                     ReportThemes.RemoveAt(selected);
                     if (!ReportThemes.Contains(newLink))
                        ReportThemes.Add(newLink);
                     _listThemes.SelectedIndex = -1;
                     _listThemes.SelectedItem = newLink;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Returns the file actually written, or null. With no target, it asks for one with a
      /// SaveFileDialog and recurses, and cancelling returns null. If writing fails, Yes restarts
      /// with a new location, while No returns null and discards the changes.
      /// </summary>
      private static FileInfo Save(Action<FileInfo> save, FileInfo fileToSave, string filter)
      {
         if (save == null)
            throw new ArgumentNullException("saveRoutine");

         if (fileToSave == null)
         {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
               sfd.Filter = filter;
               return (sfd.ShowDialog() == DialogResult.OK) ? Save(save, new FileInfo(sfd.FileName), filter) : null;
            }
         }
         else
         {
            try
            {
               save(fileToSave);
               return fileToSave;
            }
            catch
            {
               return (DialogResult.Yes == MessageBox.Show(
                  CommonResources.SaveInNewLocation_NoDiscardsChanges, CommonResources.FailedToSave, MessageBoxButtons.YesNo, MessageBoxIcon.Error))
                   ? Save(save, null, filter)
                  : null;
            }
         }
      }

      /// <summary>
      /// Applies the pending initial selection once binding has filled the list, then clears it so
      /// this happens only once. Editing is disabled for server reports and master themes.
      /// </summary>
      private void ListParametersBindingContextChanged(Object sender, EventArgs e)
      {
         if (_listThemes.Items.Count > 0)
         {
            if (_indexToSelect != -1)
            {
               _listThemes.SelectedIndex = _indexToSelect;
               _indexToSelect = -1;
               _lastValue = _listThemes.SelectedItem?.ToString();
               _valueEditor.Text = _lastValue;
               _editThemeButton.Enabled = !IsServerReport && IsEditableTheme;
               _valueEditor.Enabled = IsEditableTheme;
               OnItemChanged();
            }
         }
      }

      private void ListThemesSelectedIndexChanged(object sender, EventArgs e)
      {
         OnSelectedReportThemeChanged();
      }

      /// <summary>
      /// The counter allows nesting; selection changes raised while it is above zero are only
      /// marked as pending.
      /// </summary>
      private void BeginUpdate()
      {
         _supressSelectedReportThemeChanged++;
      }

      /// <summary>
      /// When the outermost update ends, a pending change is replayed once. For example, MoveUp
      /// raises the counter to 1, OnSelectedReportThemeChanged marks the change pending, and
      /// EndUpdate returns to 0 and fires the events.
      /// </summary>
      private void EndUpdate()
      {
         _supressSelectedReportThemeChanged--;
         if (_supressSelectedReportThemeChanged == 0)
         {
            if (_isSelectedReportThemePending)
            {
               OnSelectedReportThemeChanged();
            }
         }
      }

      private void BindListBox()
      {
         if (_listThemes == null)
            return;
         _listThemes.DataSource = ReportThemes;
         OnItemChanged();
      }

      /// <summary>
      /// Returns without creating ReportThemes when the report has no Themes property. The update
      /// counter and pending flag are reset here.
      /// </summary>
      private void SetInitialValues()
      {
         object themesProp = Properties["Themes"];

         if (themesProp == null)
            return;

         var list = (ExpressionInfoCollection)themesProp;
         _indexToSelect = list.Count > 0 ? 0 : -1;
         _supressSelectedReportThemeChanged = 0;
         _isSelectedReportThemePending = false;

         ReportThemes = new DesignReportThemesCollection(Report, Descriptor, list);
         BindListBox();
      }

      /// <summary>
      /// Directory of the saved report file, or null for an unsaved report. Relative theme paths
      /// are resolved against it.
      /// </summary>
      private string ReportBasePath
      {
         get
         {
            var filePath = ReportDesigner?.DocData?.Path;
            if (!string.IsNullOrEmpty(filePath))
               return Path.GetDirectoryName(filePath);
            return null;
         }
      }

      /// <summary>
      /// Paths stay absolute when the report has no saved location.
      /// </summary>
      private string GetRelativePath(string themeFile)
      {
         if (ReportBasePath == null)
            return themeFile;
         return Design.Win.Internal.DesignerHelper.GetPathRelativeTo(themeFile, ReportBasePath);
      }

      /// <summary>
      /// Because &amp;&amp; binds tighter than ||, the path is returned unchanged when it is a
      /// non-empty, valid, rooted path, or when there is no base directory. Otherwise it is
      /// combined with the report directory: "Themes\t.xml" under base "C:\R" becomes
      /// "C:\R\Themes\t.xml".
      /// </summary>
      private string GetAbsolutePath(string themeFile)
      {
         if (!string.IsNullOrEmpty(themeFile)
             && themeFile.IndexOfAny(Path.GetInvalidPathChars()) < 0
             && Path.IsPathRooted(themeFile)
             || string.IsNullOrEmpty(ReportBasePath))
            return themeFile;
         return Path.Combine(ReportBasePath, themeFile);
      }

      private PropertyDescriptor Descriptor
      {
         get
         {
            var descr = Properties.GetPropertyDescriptor("Themes");
            return (descr == null) ? null : descr;
         }
      }


      /// <summary>
      /// With no list selection, the first theme is reported, so IsEditableTheme and EditExpression
      /// act on the first entry. Returns null for an empty list.
      /// </summary>
      private string SelectedReportTheme
      {
         get
         {
            int selected = _listThemes.SelectedIndex;
            if (ReportThemes == null || ReportThemes.Count == 0 || selected > ReportThemes.Count)
               return null;
            return (selected < 0) ? ReportThemes[0] : ReportThemes[selected];
         }
      }

      /// <summary>
      /// Select Page theme Changed event.
      /// </summary>
      public event EventHandler SelectedReportThemeChanged
      {
         add { _selectedReportThemeChanged = (EventHandler)Delegate.Combine(_selectedReportThemeChanged, value); }
         remove { _selectedReportThemeChanged = (EventHandler)Delegate.Remove(_selectedReportThemeChanged, value); }
      }

      /// <summary>
      /// Edit controls are enabled only for a selected, non-master theme in a non-server report.
      /// The selection is copied into the editor unless the page is writing it itself or a combo
      /// command is active, and it becomes the last committed value. Inside an update only the
      /// pending flag is set; otherwise ItemChanged and SelectedReportThemeChanged fire.
      /// </summary>
      private void OnSelectedReportThemeChanged()
      {
         _editThemeButton.Enabled = !IsServerReport && IsEditableTheme && !(_listThemes.SelectedIndex == -1);
         _valueEditor.Enabled = !IsServerReport && IsEditableTheme && !(_listThemes.SelectedIndex == -1);
         if (!_internalChange)
         {
            if (_valueEditor.SelectedIndex < 0)
            {

               if (_valueEditor.Text != _listThemes.SelectedItem?.ToString())
               {
                  _internalChange = true;
                  _valueEditor.Text = _listThemes.SelectedItem?.ToString();
                  _internalChange = false;
               }
            }
         }
         _lastValue = _listThemes.SelectedItem?.ToString();
         if (_supressSelectedReportThemeChanged > 0)
         {
            _isSelectedReportThemePending = true;
            return;
         }

         OnItemChanged();
         if (_selectedReportThemeChanged != null)
            _selectedReportThemeChanged(this, EventArgs.Empty);
         _isSelectedReportThemePending = false;
      }

      public ICollection GetEntries()
      {
         return this.ReportThemes;
      }

      /// <summary>
      /// The explicit notification below is deferred by the update scope and fires once from
      /// EndUpdate.
      /// </summary>
      public void MoveUp()
      {
         if (!CanMoveUp)
            return;
         int i = _listThemes.SelectedIndex;
         BeginUpdate();
         _listThemes.BeginUpdate();
         try
         {
            ReportThemes.MoveUp(i);
            OnSelectedReportThemeChanged();
         }
         finally
         {
            _listThemes.EndUpdate();
            EndUpdate();
         }
      }

      public void MoveDown()
      {
         if (!CanMoveDown)
            return;
         int i = _listThemes.SelectedIndex;
         BeginUpdate();
         _listThemes.BeginUpdate();
         try
         {
            ReportThemes.MoveDown(i);
            OnSelectedReportThemeChanged();
         }
         finally
         {
            _listThemes.EndUpdate();
            EndUpdate();
         }
      }

      /// <summary>
      /// Appends an empty expression and selects it so the user can type it into the editor.
      /// </summary>
      public void AddItem()
      {
         BeginUpdate();
         _listThemes.BeginUpdate();
         try
         {
            ReportThemes.Add(ExpressionInfo.EmptyString);
            _listThemes.SelectedIndex = (_listThemes.Items.Count - 1);
            OnSelectedReportThemeChanged();
         }
         finally
         {
            _listThemes.EndUpdate();
            EndUpdate();
         }
      }

      /// <summary>
      /// Removes the selected indices from highest to lowest so earlier removals do not shift later
      /// ones; for {1,3}, index 3 goes first, then 1. The selection then stays at the old index,
      /// clamps to the last item, or becomes -1 when the list is empty.
      /// </summary>
      public void Delete()
      {
         if (!CanDelete)
            return;
         BeginUpdate();
         _listThemes.BeginUpdate();
         try
         {
            var index = _listThemes.SelectedIndex;
            var selectedIndexes = _listThemes.SelectedIndices.OfType<int>().ToList();
            selectedIndexes.Sort();
            selectedIndexes.Reverse();
            foreach (var selectedIndex in selectedIndexes)
               ReportThemes.RemoveAt(selectedIndex);
            if (_listThemes.Items.Count > 0 && index >= _listThemes.Items.Count)
            {
               _listThemes.SelectedIndex = _listThemes.Items.Count - 1;
            }
            else
            {
               _listThemes.SelectedIndex = (_listThemes.Items.Count == 0) ? -1 : index;
            }

            OnSelectedReportThemeChanged();
         }
         finally
         {
            _listThemes.EndUpdate();
            EndUpdate();
         }
      }

      public event EventHandler ItemChanged;

      private void OnItemChanged()
      {
         EventHandler itemChangedHandler = ItemChanged;
         if (itemChangedHandler != null)
         {
            itemChangedHandler(this, EventArgs.Empty);
         }
      }

      /// <summary>
      /// Only a selected, non-master theme in a non-server report can be deleted.
      /// </summary>
      public bool CanDelete
      {
         get
         {
            if (IsServerReport || !IsEditableTheme)
               return false;
            return this._listThemes.SelectedIndex >= 0;
         }
      }

      public bool CanMoveDown
      {
         get
         {
            return this._listThemes.SelectedIndex < (this._listThemes.Items.Count - 1);
         }
      }

      /// <summary>
      /// False both at the first entry and when nothing is selected.
      /// </summary>
      public bool CanMoveUp
      {
         get
         {
            return this._listThemes.SelectedIndex > 0;
         }
      }

      /// <summary>
      /// A report counts as server-bound when it carries a ReportServerUri custom property.
      /// </summary>
      private bool IsServerReport
      {
         get { return Report.CustomProperties["ReportServerUri"] != null; }
      }

      /// <summary>
      /// Entries inherited from the master report are read-only. With an empty list,
      /// SelectedReportTheme is null and the check is made against null.
      /// </summary>
      private bool IsEditableTheme
      {
         get { return !masterThemes.Contains(SelectedReportTheme); }
      }
   }
}
