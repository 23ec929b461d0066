/*
 * Shows a report's theme list in a designer page and lets the user add, reorder, delete and edit
 * entries. A combo box edits the selected entry's text directly, or through an expression dialog
 * or a file picker. Theme files are created and edited through a theme editor dialog. For a merged
 * report, the master report's themes are loaded first so that those entries stay read-only. Every
 * selection change goes through OnSelectedReportThemeChanged, which syncs the combo box and raises
 * ItemChanged and SelectedReportThemeChanged. A BeginUpdate/EndUpdate counter defers those events
 * during batch edits, and _internalChange keeps code-driven combo changes from re-entering the
 * handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using IUIService = System.Windows.Forms.Design.IUIService;
using MessageBox = System.Windows.Forms.MessageBox;
using PanelEx = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.PanelEx;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using SelectionMode = System.Windows.Forms.SelectionMode;
using ToolbarButton = GrapeCity.ActiveReports.Design.Controls.ToolbarButton;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Implements the sortable-collection contract through GetEntries, MoveUp, MoveDown, AddItem,
	/// Delete and the Can* properties, all acting on the list's current selection.
	/// </summary>
	internal sealed class ReportThemesListPage : ReportPageBase, ISortableCollectionWithAddEditor
	{
		#region Fields

		CollectionToolbar _collectionToolbar;
		private ListBoxEx _listThemes;
		private AssociatedControlGroup _controlGroup;
		private ToolbarButton _newThemeButton;
		private ToolbarButton _editThemeButton;
		private ComboBoxEx _valueEditor;
		/// <summary>
		/// Set to true while this class changes the combo box itself, so the combo handlers return
		/// early instead of writing back into the theme list.
		/// </summary>
		private bool _internalChange;
		/// <summary>
		/// Text of the selected list entry. ResetValue puts it back into the combo box after a
		/// command item is chosen or a dialog is cancelled.
		/// </summary>
		private string _lastValue;
		/// <summary>
		/// Nesting depth of BeginUpdate calls. While it is above zero, OnSelectedReportThemeChanged
		/// only records that a change is pending.
		/// </summary>
		private int _supressSelectedReportThemeChanged;
		private bool _isSelectedReportThemePending;
		public event EventHandler SelectedReportThemeChanged;
		public event EventHandler ItemChanged;
		/// <summary>
		/// Entry to select once the list box gets its binding context. SetInitialValues sets it to
		/// 0 when themes exist.
		/// </summary>
		private int _indexToSelect = -1;
		/// <summary>
		/// Themes declared by the master report; IsEditableTheme treats entries found here as
		/// read-only. Stays empty unless the report is merged.
		/// </summary>
		private StringCollection masterThemes = new StringCollection();
		#endregion

		#region Constructors

		public ReportThemesListPage(ReportDesigner reportDesigner) : base(reportDesigner, true)
		{
			_supressSelectedReportThemeChanged = 0;
			_isSelectedReportThemePending = false;
			if (reportDesigner.Report.IsMerged)
			{

                // When the report has been saved, the master report name is resolved against the
                // report file's folder; otherwise the stored name is used as is. A failure here
                // escapes the constructor as MasterReportNotFoundException.
                string masterReport = reportDesigner.Report.MasterReport;
				if (!String.IsNullOrEmpty(reportDesigner.DocData.Path))
			    {
			        masterReport = Path.Combine(new FileInfo(reportDesigner.DocData.Path).Directory.FullName,
                        reportDesigner.Report.MasterReport);
			    }
                masterThemes = GetMasterReportThemes(masterReport, new DefaultResourceLocator());
			}
			// SetInitialValues creates ReportThemes, which InitializeComponent reads for the
			// combo's enabled state. Its BindListBox call returns early because the list box does
			// not exist yet, so BindListBox runs again afterwards.
			SetInitialValues();
			InitializeComponent();
			BindListBox();

		}

		/// <summary>
		/// An empty name, any exception from the locator and a null stream all become
		/// MasterReportNotFoundException. A stream that cannot seek is first copied into a
		/// MemoryStream and rewound to 0, and then loaded as a page report.
		/// </summary>
		private StringCollection GetMasterReportThemes(string name, ResourceLocator locator)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new PageReportModel.MasterReportNotFoundException();
			}

			Stream stream;

			try
			{
			    Resource masterReport = locator.GetResource(new ResourceInfo(name, ResourceType.MasterReport));
			    stream = masterReport.Value;
				if (stream != null && !stream.CanSeek)
				{
					MemoryStream memStream = new MemoryStream();
					stream.CopyTo(memStream);
					memStream.Position = 0;
                    stream = memStream;
				}
			}
			catch (Exception)
			{

				throw new PageReportModel.MasterReportNotFoundException();
			}

			if (stream == null)
			{
				throw new PageReportModel.MasterReportNotFoundException();
			}

			StreamReader streamReader = new StreamReader(stream);

            PageReport reportMain = new PageReport();
			reportMain.Load(streamReader);

            return reportMain.Report.Themes;
        }

		/// <summary>
		/// Builds a toolbar and list group above a padded panel holding a label and the combo. Edit
		/// starts disabled until a selection enables it, and New is disabled for server reports.
		/// The combo's two fixed items act as commands: index 0 opens the expression editor and
		/// index 1 opens a file picker.
		/// </summary>
		private void InitializeComponent()
		{
			_listThemes = new ListBoxEx(this.ServiceProvider, null);
			_collectionToolbar = new CollectionToolbar(this, this.ServiceProvider);
			SuspendLayout();
			AutoScroll = true;
			Controls.Clear();
			_newThemeButton = new ToolbarButton(this.ServiceProvider)
			{
				Name = "_newThemeButton",
				Alignment = LeftRightAlignment.Left,
				Text = CommonResources.New,
				Image = CommonResources.DocumentNewIcon,
                Enabled = !IsServerReport
			};
			_collectionToolbar.ItemCommand += CollectionToolbarItemCommand;
			_editThemeButton = new ToolbarButton(this.ServiceProvider)
			{
				Name = "_editThemeButton",
				Alignment = LeftRightAlignment.Left,
				Text = CommonResources.Edit,
				Image = CommonResources.DocumentEditIcon,
                Enabled = false
			};
			_collectionToolbar.Items.Add(_newThemeButton);
			_collectionToolbar.Items.Add(_editThemeButton);
			_listThemes.BorderStyle = BorderStyle.None;
			_listThemes.IntegralHeight = false;
			_listThemes.Dock = DockStyle.Fill;
			_listThemes.TabIndex = 0;
			_listThemes.SelectedIndexChanged += ListThemesSelectedIndexChanged;
			_listThemes.BindingContextChanged += ListParametersBindingContextChanged;
			_listThemes.DoubleClick += ListThemesDoubleClick;
			_listThemes.SelectionMode = SelectionMode.One;
			_controlGroup = new AssociatedControlGroup(_collectionToolbar, _listThemes, ServiceProvider);
			_controlGroup.Dock = DockStyle.Fill;

			var labelEx = new LabelEx(this.ServiceProvider, null)
			{
				Text = CommonSmartPanel.ValueLabel
			};
			_valueEditor = new ComboBoxEx(this.ServiceProvider, null)
			{
				Dock = DockStyle.Top,
				TabIndex = 1,
				Enabled = !IsServerReport && ReportThemes.Count > 0
			};
			_valueEditor.Items.Add(CommonResources.FileTypeEditor_Expression);
			_valueEditor.Items.Add(CommonResources.OpenFileEditorAction);
			_valueEditor.SelectedIndexChanged += OnValueEditorSelected;
			_valueEditor.TextUpdate += OnValueEdited;
			var valueEditorPanel = new PanelEx()
			{
				Padding = new System.Windows.Forms.Padding(16, 8, 16, 0)
			};
			valueEditorPanel.Controls.Add(new AssociatedControlGroup(labelEx, _valueEditor, this.ServiceProvider)
			{
				Dock = DockStyle.Fill
			});

			var updatePanel = new AssociatedControlGroup(_controlGroup, valueEditorPanel, this.ServiceProvider)
			{
				BorderStyle = BorderStyle.FixedSingle,
				Dock = DockStyle.Fill
			};
			Controls.Add(updatePanel);

			ResumeLayout(false);
		}

		/// <summary>
		/// Each text edit in the combo is written straight into the selected theme entry.
		/// </summary>
		private void OnValueEdited(object sender, EventArgs e)
		{
			SetValue(_valueEditor.Text);
		}

		/// <summary>
		/// The chosen index is captured before ResetValue clears it back to -1 and restores
		/// _lastValue. BeginUpdate holds the change events until both the page update and the combo
		/// update end.
		/// </summary>
		private void OnValueEditorSelected(object sender, EventArgs e)
		{
			if (_internalChange || _valueEditor.SelectedIndex < 0)
			{
				return;
			}
			BeginUpdate();
			_valueEditor.BeginUpdate();
			try
			{
				int selectedIndex = _valueEditor.SelectedIndex;
				ResetValue();
				switch (selectedIndex)
				{
					case 0:
						EditExpression();
						break;
					case 1:
						LoadFromFile();
						break;
				}
			}
			finally
			{
				_valueEditor.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		/// The expression form is seeded with the selected theme and shown through the host's
		/// IUIService when one is available. OK stores the expression; any other result restores
		/// the previous text.
		/// </summary>
		private void EditExpression()
		{
			if (!(ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost host))
			{
				return;
			}
			ExpressionForm expressionForm = new ExpressionForm(host);
			expressionForm.Expression = SelectedReportTheme;
			expressionForm.StartPosition = FormStartPosition.CenterParent;
			var service = host.GetService(typeof(IUIService)) as IUIService;
			DialogResult res;
			if (service != null)
			{
				res = service.ShowDialog(expressionForm);
			}
			else
			{
				res = expressionForm.ShowDialog(this);
			}
			if (res == DialogResult.OK)
			{
				SetValue(expressionForm.Expression);
			}
			else
			{
				ResetValue();
			}
		}

		/// <summary>
		/// The chosen file is stored relative to the report's folder when the report has a path.
		/// </summary>
		private void LoadFromFile()
		{
			var openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = CommonSmartPanel.ThemeFileFilter;
			using (openFileDialog)
			{
				if (openFileDialog.ShowDialog() == DialogResult.OK && File.Exists(openFileDialog.FileName))
				{
					SetValue(GetRelativePath(openFileDialog.FileName));
				}
				else
				{
					ResetValue();
				}
			}
		}

		/// <summary>
		/// Acts only when a command item is selected. It clears that selection and restores the
		/// last value under _internalChange, so OnValueEditorSelected and SetValue ignore the
		/// change.
		/// </summary>
		private void ResetValue()
		{
			if (_internalChange || _valueEditor.SelectedIndex < 0)
			{
				return;
			}
			_internalChange = true;
			_valueEditor.SelectedIndex = -1;
			_valueEditor.Text = _lastValue;
			_internalChange = false;
		}

		/// <summary>
		/// Quietly deselects any command item before writing, so the combo shows plain text again.
		/// </summary>
		private void SetValue(string value)
		{
			if (_internalChange)
			{
				return;
			}
			if (_valueEditor.SelectedIndex >= 0)
			{
				_internalChange = true;
				_valueEditor.SelectedIndex = -1;
				_internalChange = false;
			}
			UpdateSelectedItem(value);
		}

		/// <summary>
		/// Skips the update when no entry is selected or the value is unchanged. The caret position
		/// is saved before the replace and restored afterwards with focus back on the combo, so
		/// typing at caret 5 continues at 5.
		/// </summary>
		private void UpdateSelectedItem(string value)
		{
			if (_internalChange || _listThemes.SelectedIndex < 0 || SelectedReportTheme == value)
			{
				return;
			}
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

		/// <summary>
		/// The two checks are independent; since the buttons are distinct objects, at most one of
		/// them matches.
		/// </summary>
		private void CollectionToolbarItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
		{
			if (e.Item == _newThemeButton)
			{
				NewTheme();
			}
			if (e.Item == _editThemeButton)
			{
				EditCurrentTheme();
			}
		}

		/// <summary>
		/// If the first theme entry names an existing file, the dialog starts from that theme. Save
		/// with a null destination asks for a location. The new relative path is added and selected
		/// only if it is not already listed; resetting SelectedIndex to -1 first makes the
		/// selection assignment register.
		/// </summary>
		private void NewTheme()
		{
			using (var frm = new ThemeEditorDialog(ServiceProvider) )
			{
                if (ReportThemes.Count > 0 && ReportThemes[0].IndexOfAny(Path.GetInvalidPathChars()) < 0 && File.Exists(GetAbsolutePath(ReportThemes[0])))
                {
                    FileInfo file = new FileInfo(GetAbsolutePath(ReportThemes[0]));
                    frm.Theme = XmlThemeReader.ReadTheme(file);
                }
				if (frm.ShowDialog(this) == DialogResult.OK)
				{
					FileInfo file = Save(info => XmlThemeWriter.WriteTheme(frm.Theme, info),
						null, CommonSmartPanel.ThemeFileFilter);
					if (file != null)
					{
						string fileName = GetRelativePath(file.FullName);
						if (!ReportThemes.Contains(fileName))
						{
							ReportThemes.Add(fileName);
							_listThemes.SelectedIndex = -1;
							_listThemes.SelectedItem = fileName;
						}

					}
					}
                }
            }

		/// <summary>
		/// Master report themes are ignored. When the name has invalid path characters or no such
		/// file exists, expressions open the expression editor and other values ask for a
		/// replacement file. Any exception is shown as a warning instead of propagating.
		/// </summary>
		private void EditCurrentTheme()
		{
			var themeName = SelectedReportTheme;
			if (!IsEditableTheme)
			{
				return;
			}
			try
			{
				
				using (var frm = new ThemeEditorDialog(ServiceProvider))
				{
					var chars = Path.GetInvalidPathChars();
					FileInfo themeFile = null;
					if (!string.IsNullOrEmpty(themeName) && !themeName.Any(a => chars.Contains(a)))
					{
						themeFile = new FileInfo(GetAbsolutePath(themeName));
					}

					if (themeFile == null || !themeFile.Exists)
					{
						if (ExpressionInfo.Parse(themeName).IsExpression)
						{
							this.EditExpression();
						}
						else
						{
							ReplaceCurrentThemeWithValid();
						}						
						return;
					}

					frm.Theme = XmlThemeReader.ReadTheme(themeFile);
					// Nothing is saved when the dialog is cancelled or reports no changes.
					if (frm.ShowDialog(this) != DialogResult.OK || !frm.IsDirty)
					{
						return;
					}

					// update theme
					FileInfo file = Save(info => XmlThemeWriter.WriteTheme(frm.Theme, info),
						themeFile, CommonSmartPanel.ThemeFileFilter);
					if (file == null)
					{
						return;
					}

					// update designer theme cache
					var cache = ServiceProvider.GetService(typeof(ITheme)) as IInternalTheme;
					// The designer cache is updated under the original file's full name, even if
					// the theme was saved to a different file.
					cache.UpdateThemeInCache(themeFile.FullName, frm.Theme);

					// update report's theme list if we had to rename the file
					int index = _listThemes.SelectedIndex;
					// If the save went to a different file, the old entry is removed and the new
					// relative path is inserted at the same index, unless that path is already
					// listed. ComponentUpdate wraps the change for the Themes property.
					using (new ComponentUpdate(ReportThemes.Report, ReportThemes.PropertyDescriptor))
					{
						if (file.FullName != themeFile.FullName)
						{
							string currentPath = GetRelativePath(file.FullName);
							ReportThemes.RemoveAt(index);
							if (!ReportThemes.Contains(currentPath))
							{
								ReportThemes.Insert(index, currentPath);
							}
						}
					}

				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message,
					CommonResources.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// After the OK-only notice, the picked file replaces the selected entry. It is appended at
		/// the end rather than at the old index, skipped if already present, and then selected.
		/// </summary>
		private void ReplaceCurrentThemeWithValid()
		{
			if (MessageBox.Show(CommonResources.InvalidThemeFileText, CommonResources.InvalidThemeFileCaption,
				    MessageBoxButtons.OK) == DialogResult.OK)
			{
				using (var openFileDialog = new OpenFileDialog())
				{
					if (openFileDialog.ShowDialog() == DialogResult.OK)
					{
						int index = _listThemes.SelectedIndex;
						using (new ComponentUpdate(ReportThemes.Report, ReportThemes.PropertyDescriptor))
						{
							string filePath = GetRelativePath(openFileDialog.FileName);
							ReportThemes.RemoveAt(index);
							if (!ReportThemes.Contains(filePath))
							{
								ReportThemes.Add(filePath);
							}
							_listThemes.SelectedIndex = -1;
							_listThemes.SelectedItem = filePath;
						}
					}
				}
			}
		}

		/// <summary>
		/// A null destination opens a SaveFileDialog and recurses with the chosen file. If the save
		/// routine throws, the user is asked to save elsewhere: Yes restarts with the dialog, No
		/// returns null. A null result means nothing was saved.
		/// </summary>
		private static FileInfo Save(Action<FileInfo> saveRoutine, FileInfo dest, string filter)
		{
			if (saveRoutine == null)
			{
				throw new ArgumentNullException(nameof(saveRoutine));
			}

			FileInfo file;
			if (dest == null)
			{
				using (var fileDialog = new SaveFileDialog())
				{
					fileDialog.Filter = filter;
					file = fileDialog.ShowDialog() == DialogResult.OK ? 
						Save(saveRoutine, new FileInfo(fileDialog.FileName), filter) : null;
				}
			}
			else
			{
				try
				{
					saveRoutine(dest);
					file = dest;
				}
				catch
				{
					var answer = DialogResult.Yes == MessageBox.Show(CommonResources.SaveInNewLocation_NoDiscardsChanges,
						CommonResources.FailedToSave, MessageBoxButtons.YesNo, MessageBoxIcon.Error);

					file = answer ? Save(saveRoutine, null, filter) : null;
				}
			}
			return file;
		}

		/// <summary>
		/// Runs only once, when items exist and a pending index is set. It selects that index,
		/// seeds the combo and _lastValue, sets the enabled states, then resets the pending index
		/// to -1.
		/// </summary>
		private void ListParametersBindingContextChanged(object sender, EventArgs e)
		{
			if (_listThemes.Items.Count > 0)
			{
				if (_indexToSelect != -1)
				{
					_listThemes.SelectedIndex = _indexToSelect;
					_indexToSelect = -1;
					this._lastValue = _listThemes.SelectedItem?.ToString();
				    this._valueEditor.Text = this._lastValue;
                    _editThemeButton.Enabled = !IsServerReport && IsEditableTheme;
				    _valueEditor.Enabled = !IsServerReport && IsEditableTheme;
					OnItemChanged();
				}
			}
		}

		private void ListThemesSelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectedReportThemeChanged();
		}

		/// <summary>
		/// Calls must be paired with EndUpdate, as the try/finally blocks here do.
		/// </summary>
		private void BeginUpdate()
		{
			_supressSelectedReportThemeChanged++;
		}

		/// <summary>
		/// When the count returns to zero, one deferred change notification is raised, however many
		/// changes happened in between.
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

		/// <summary>
		/// Returns early when called during construction, before the list box is created.
		/// </summary>
		private void BindListBox()
		{
			if (_listThemes == null)
			{
				return;
			}
			_listThemes.DataSource = ReportThemes;
			OnItemChanged();
		}

		/// <summary>
		/// If the Themes property is missing, ReportThemes stays null. The first entry is queued
		/// for selection when the list is not empty.
		/// </summary>
		private void SetInitialValues()
		{
			object value = Properties["Themes"];
			if (value == null)
			{
				return;
			}
			var themes = (StringCollection)value;
			_indexToSelect = themes.Count > 0 ? 0 : -1;
			ReportThemes = new DesignReportThemesCollection(Report, Descriptor, themes);
			BindListBox();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Folder of the saved report file, or null for a report that has no path yet.
		/// </summary>
		private string ReportBasePath
		{
			get
			{
				var path = ReportDesigner?.DocData?.Path;
				if (!string.IsNullOrEmpty(path))
				{
					return Path.GetDirectoryName(path);
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the value unchanged when the report has no folder to be relative to.
		/// </summary>
		private string GetRelativePath(string value)
		{
			if (ReportBasePath == null)
			{
				return value;
			}

			return ReportDesignHelpers.GetPathRelativeTo(value, ReportBasePath);
		}
		/// <summary>
		/// Rooted, valid paths, and any value when there is no base folder, are returned unchanged.
		/// Otherwise the value is combined with the folder, so "t/a.xml" for a report in folder "r"
		/// becomes "r/t/a.xml".
		/// </summary>
		private string GetAbsolutePath(string value)
		{
			if ((!string.IsNullOrEmpty(value) && value.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.IsPathRooted(value)) || string.IsNullOrEmpty(ReportBasePath))
            {
				return value;
			}

			return Path.Combine(ReportBasePath, value);
		}

		public DesignReportThemesCollection ReportThemes
		{
			get;
			private set;
		}

		private PropertyDescriptor Descriptor
		{
			get
			{
				PropertyDescriptor pd = Properties.GetPropertyDescriptor("Themes");
				if (pd == null)
				{
					return null;
				}
				return pd;
			}
		}

		/// <summary>
		/// Returns null when there is no collection or it is empty. With no selection (-1) it falls
		/// back to the first entry, while index 2 of 3 returns the third entry.
		/// </summary>
		private string SelectedReportTheme
		{
			get
			{
				var selectedIndex = _listThemes.SelectedIndex;
				if (ReportThemes == null || ReportThemes.Count == 0 || selectedIndex > ReportThemes.Count)
				{
					return null;
				}
				if (selectedIndex < 0)
				{
					return ReportThemes[0];
				}
				return ReportThemes[selectedIndex];
			}
		}

		#endregion

		#region ISortableCollectionWithAddEditor Members

		/// <summary>
		/// Updates the Edit button and combo enabled states and mirrors the selected item into the
		/// combo, unless a command item or an internal change is active. It records _lastValue, and
		/// inside an update it only marks the change as pending. Otherwise it raises ItemChanged,
		/// then SelectedReportThemeChanged, and clears the pending flag.
		/// </summary>
		private void OnSelectedReportThemeChanged()
		{
			_editThemeButton.Enabled = !IsServerReport && IsEditableTheme && _listThemes.SelectedIndex != -1;
            _valueEditor.Enabled = !IsServerReport && IsEditableTheme && _listThemes.SelectedIndex != -1;
            if (!_internalChange && _valueEditor.SelectedIndex < 0 && _valueEditor.Text != _listThemes.SelectedItem?.ToString())
			{
				_internalChange = true;
				_valueEditor.Text = _listThemes.SelectedItem?.ToString();
				_internalChange = false;
			}

			_lastValue = _listThemes.SelectedItem?.ToString();
			if (_supressSelectedReportThemeChanged > 0)
			{
				_isSelectedReportThemePending = true;
				return;
			}

			OnItemChanged();
			SelectedReportThemeChanged?.Invoke(this, EventArgs.Empty);

			_isSelectedReportThemePending = false;
		}

		
		public ICollection GetEntries()
		{
			return ReportThemes;
		}

		/// <summary>
		/// The notification called inside the update is deferred and raised once by EndUpdate.
		/// </summary>
		public void MoveUp()
		{
			if (!CanMoveUp)
			{
				return;
			}
			var selectedIndex = this._listThemes.SelectedIndex;
			BeginUpdate();
			_listThemes.BeginUpdate();
			try
			{
				ReportThemes.MoveUp(selectedIndex);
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
			{
				return;
			}
			var selectedIndex = this._listThemes.SelectedIndex;
			BeginUpdate();
			_listThemes.BeginUpdate();
			try
			{
				ReportThemes.MoveDown(selectedIndex);
				OnSelectedReportThemeChanged();
			}
			finally
			{
				_listThemes.EndUpdate();
				EndUpdate();
			}
		}
		#endregion

		#region INonSortableCollection Members

		/// <summary>
		/// Appends an entry holding ExpressionInfo.EmptyString and selects it as the last item.
		/// </summary>
		public void AddItem()
		{
			BeginUpdate();
			_listThemes.BeginUpdate();
			try
			{
				ReportThemes.Add(ExpressionInfo.EmptyString);
				_listThemes.SelectedIndex = _listThemes.Items.Count - 1;
				OnSelectedReportThemeChanged();
			}
			finally
			{
				_listThemes.EndUpdate();
				EndUpdate();
			}
		}

		/// <summary>
		/// Indices are removed from highest to lowest so the lower ones stay valid. The selection
		/// stays at the same index, moves to the last item if it fell off the end, or becomes -1
		/// when the list is empty. For example, deleting index 2 of 3 selects index 1.
		/// </summary>
		public void Delete()
		{
			if (!CanDelete)
			{
				return;
			}
			BeginUpdate();
			_listThemes.BeginUpdate();
			try
			{
				int index = _listThemes.SelectedIndex;
				var parameters = _listThemes.SelectedIndices.OfType<int>().ToList();
				parameters.Sort();
				parameters.Reverse();
				foreach (var item in parameters)
				{
					ReportThemes.RemoveAt(item);
				}
				if (_listThemes.Items.Count > 0 && index >= _listThemes.Items.Count)
				{
					_listThemes.SelectedIndex = _listThemes.Items.Count - 1;
				}
				else
				{
					_listThemes.SelectedIndex = _listThemes.Items.Count == 0 ? -1 : index;
				}
				OnSelectedReportThemeChanged();
			}
			finally
			{
				_listThemes.EndUpdate();
				EndUpdate();
			}

		}

		#endregion

		#region ICollectionWithAddEditor Members

		private void OnItemChanged()
		{
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Gets the value indicating whether the selected theme be deleted,
		/// used for page controls enabled/disabled control
		/// </summary>
		public bool CanDelete => !IsServerReport && IsEditableTheme && _listThemes.SelectedIndex >= 0;

		/// <summary>
		/// True when the selection is not the last item.
		/// </summary>
		public bool CanMoveDown => _listThemes.SelectedIndex < _listThemes.Items.Count - 1;

		/// <summary>
		/// True when the selection is not the first item.
		/// </summary>
		public bool CanMoveUp => _listThemes.SelectedIndex > 0;

		
		/// <summary>
		/// A report counts as a server report when the ReportServerUri custom property is present;
		/// this disables editing.
		/// </summary>
		private bool IsServerReport => Report.CustomProperties["ReportServerUri"] != null;

		/// <summary>
		/// False when the selected theme is one of the master report's themes.
		/// </summary>
		private bool IsEditableTheme => !masterThemes.Contains(SelectedReportTheme);

		#endregion
	}
}
