/*
 * Builds the references page of the report properties panel from two stacked editors.
 * AssembliesEditor binds the report's CodeModules strings through DesignAssembliesCollection to a
 * one-column grid and adds entries from DLL files chosen in an Open dialog. ClassesEditor binds
 * the report's Classes through DesignCodeClassCollection to a grid of class and instance names.
 * Each editor builds its controls, then reads its property and binds the grid, and only then sets
 * _isInitialized, so AddItem and Delete do nothing during construction. Both pass themselves to a
 * CollectionToolbar and expose GetEntries, ItemChanged, Delete and CanDelete.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System;
using System.Reflection;
using System.Drawing;
using System.Globalization;
using System.Collections;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class ReportReferencesPage : ReportPageBase
	{
		private AssembliesEditor _assembliesEditor;
		private ClassesEditor _classesEditor;

		public ReportReferencesPage(ReportDesigner reportDesigner) : base(reportDesigner, true)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AutoScroll = true;
			Controls.Clear();

			_assembliesEditor = new AssembliesEditor(this.ReportDesigner);
			_classesEditor = new ClassesEditor(this.ReportDesigner);

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Add(_assembliesEditor);
				this.Controls.Add(_classesEditor);
			}
		}

		public override Guid UserContext
		{
			get {return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ReportPropertiesSPReferencesContext;}
		}

		#region Classes editor

		private sealed class AssembliesEditor : ReportPageBase, INonSortableCollectionEditor
		{
			private CollectionToolbar _collectionToolbar;
			private DataGridView _gridAssemblies;
			private readonly bool _isInitialized;
			private DesignAssembliesCollection _assemblies;
			private System.Collections.Specialized.StringCollection _codeModules;
			private AssociatedControlGroup _controlGroup;
			private ToolbarButton _openAssemblyButton;

			#region Ctor

			public AssembliesEditor(ReportDesigner reportDesigner) : base(reportDesigner, true)
			{
				InitializeComponent();
				SetInitialValues();
				_isInitialized = true;
			}

			/// <summary>
			/// The grid is sized to fifteen text lines; with a 13-pixel font it is 195 pixels tall.
			/// Its single column binds to the wrapper's AssemblyName property.
			/// </summary>
			private void InitializeComponent()
			{
				this.Controls.Clear();

				_collectionToolbar = new CollectionToolbar(this, string.Empty, ServiceProvider);

				_openAssemblyButton = new ToolbarButton(ServiceProvider)
				{
					Alignment = LeftRightAlignment.Left,
					Text = CommonResources.Open,
					Image = Images.CmdOpen
				};

				_collectionToolbar.Items.Add(_openAssemblyButton);
				_collectionToolbar.ItemCommand += CollectionToolbarItemCommand;
				_collectionToolbar.Dock = DockStyle.Top;

				
				_gridAssemblies = DataGridEx.SmartPanelGrid(ServiceProvider);
				_gridAssemblies.Location = new System.Drawing.Point(0, 0);
				_gridAssemblies.TabIndex = 0;
				_gridAssemblies.Height = _gridAssemblies.Font.Height * 15;
				_gridAssemblies.Dock = DockStyle.Top;
				_gridAssemblies.RowHeadersVisible = false;
				_gridAssemblies.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
				_gridAssemblies.CurrentCellChanged += ItemChanged;
				_gridAssemblies.Enter += ItemChanged;

				DataGridViewTextBoxColumn columnAssemblyName = new DataGridViewTextBoxColumn
				{
					DataPropertyName = DesignAssembly.AssemblyNameProperty,
					HeaderText = DesignAssembly.ColumnHeaderText,
					AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
				};

				_gridAssemblies.Columns.Add(columnAssemblyName);

				_controlGroup = new AssociatedControlGroup(_collectionToolbar, _gridAssemblies, ServiceProvider);
				_controlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

				this.Controls.Add(_controlGroup);
				_gridAssemblies.BringToFront();
			}

			#endregion Ctor

			#region Initialization and termination

			/// <summary>
			/// Reads CodeModules as a StringCollection; any other value leaves _codeModules null
			/// and the grid bound to an empty list.
			/// </summary>
			private void SetInitialValues()
			{
				object codeModules = this.Properties["CodeModules"];
				_codeModules = codeModules as StringCollection;
				RebindGrid();
			}

			/// <summary>
			/// Only the Open button is handled here; it adds assemblies through AddItem.
			/// </summary>
			private void CollectionToolbarItemCommand(ToolbarEx toolbarEx, ToolbarEx.ItemCommandArgs itemCommandArgs)
			{
				if (itemCommandArgs.Item == _openAssemblyButton)
					AddItem();
			}

			#endregion Initialization and termination

			/// <summary>
			/// Each rebind builds a fresh wrapper collection over the same StringCollection, so the
			/// grid shows the current strings, then notifies ItemChanged subscribers.
			/// </summary>
			private void RebindGrid()
			{
				System.ComponentModel.PropertyDescriptor prop = this.Properties.GetPropertyDescriptor("CodeModules");
				_assemblies = new DesignAssembliesCollection(Report, prop, _codeModules);
				_gridAssemblies.DataSource = _assemblies;
				OnItemChanged();
			}

			public ICollection GetEntries()
			{
				return _assemblies;
			}

			public event EventHandler ItemChanged;

			private void OnItemChanged()
			{
				ItemChanged?.Invoke(this, EventArgs.Empty);
			}

			public void AddItem()
			{
				if (!_isInitialized)
					return;

				AddAssembly();
			}

			public void Delete()
			{
				if (!_isInitialized)
					return;

				RemoveAssembly();
			}

			/// <summary>
			/// False when there is no current row, when the row index is outside the list (with 3
			/// entries, row 3 is rejected), or when its assembly name is empty.
			/// </summary>
			public bool CanDelete
			{
				get
				{
					if (_gridAssemblies?.CurrentRow == null)
						return false;

					int currentRow = _gridAssemblies.CurrentRow.Index;

					return (currentRow >= 0 && currentRow < _assemblies.Count) 

						&& (!IsNullOrEmptyRow(currentRow));
				}
			}

			/// <summary>
			/// A row index at or past Count removes nothing, but the grid is still rebound.
			/// </summary>
			private void RemoveAssembly()
			{
				int currentRow = _gridAssemblies.CurrentRow.Index;

				if (currentRow < _assemblies.Count)
				{
					_assemblies.Remove(_assemblies[currentRow]);
				}

				RebindGrid();
			}

			/// <summary>
			/// AssemblyName.GetAssemblyName reads the identity from the file without loading it,
			/// and its FullName with name, version, culture and public key token is stored. Each
			/// chosen file is added and the grid rebound in turn; a file that is not a valid
			/// assembly raises BadImageFormatException, an error is shown, and the loop moves on to
			/// the next file.
			/// </summary>
			private void AddAssembly()
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();

				openFileDialog.Filter = CommonSmartPanel.DllFilesFilter;
				openFileDialog.Multiselect = true;

				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					foreach (string file in openFileDialog.FileNames)
					{
						try
						{
							AssemblyName name = AssemblyName.GetAssemblyName(file);
							var assembly = new DesignAssembly(_assemblies, name.FullName);
							_assemblies.Add(assembly);
							RebindGrid();
						}
						catch (BadImageFormatException exception)
						{
							CoreUIService.ShowError(exception,
								string.Format(CultureInfo.CurrentUICulture, CommonSmartPanel.GetInvalidAssemblyFileError, file));
						}
					}
				}
			}

			/// <summary>
			/// A row is empty when it has no wrapper or an empty assembly name.
			/// </summary>
			private bool IsNullOrEmptyRow(int rowIndex)
			{
				if (_assemblies.Count < rowIndex)
				{
					return true;
				}

				DesignAssembly item = _assemblies[rowIndex];

				if (item == null || string.IsNullOrEmpty(item.AssemblyName))
				{
					return true;
				}

				return false;
			}
		}

		private sealed class ClassesEditor : ReportPageBase, INonSortableCollectionEditor
		{
			private CollectionToolbar _collectionToolbar;
			private DataGridView _gridClasses;
			private readonly bool _isInitialized;
			private CodeClassCollection _codeClasses;
			private DesignCodeClassCollection _designCodeClasses;
			private AssociatedControlGroup _controlGroup;

			#region Ctor

			public ClassesEditor(ReportDesigner reportDesigner) : base(reportDesigner, true)
			{
				InitializeComponent();
				SetInitialValues();
				_isInitialized = true;
			}

			/// <summary>
			/// Two columns bind to ClassName and InstanceName, and the grid is sized to ten text
			/// lines.
			/// </summary>
			private void InitializeComponent()
			{
				this.Controls.Clear();
				_collectionToolbar = new CollectionToolbar(this, ReportSmartPanel.Classes, ServiceProvider);
				_collectionToolbar.Dock = DockStyle.Top;

				_gridClasses = DataGridEx.SmartPanelGrid(ServiceProvider);
				_gridClasses.Location = new System.Drawing.Point(0, 0);
				_gridClasses.Height = _gridClasses.Font.Height * 10;
				_gridClasses.TabIndex = 0;
				_gridClasses.CurrentCellChanged += ItemChanged;
				_gridClasses.Enter += ItemChanged;
				_gridClasses.Dock = DockStyle.Top;
				_gridClasses.RowHeadersWidth = 15;
				_gridClasses.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
				_gridClasses.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

				DataGridViewTextBoxColumn  columnClassName = new DataGridViewTextBoxColumn
				{
					DataPropertyName = "ClassName",
					HeaderText = DesignCodeClass.ClassNameColumnHeaderText ,
					Width =165,
					AutoSizeMode=DataGridViewAutoSizeColumnMode.Fill
				};

				_gridClasses.Columns.Add(columnClassName);

				DataGridViewTextBoxColumn  columnInstanceName = new DataGridViewTextBoxColumn
				{
					DataPropertyName = "InstanceName",
					HeaderText = DesignCodeClass.InstanceNameColumnHeaderText ,
					Width =165,
					AutoSizeMode=DataGridViewAutoSizeColumnMode.Fill
				};

				_gridClasses.Columns.Add(columnInstanceName);
				_controlGroup = new AssociatedControlGroup(_collectionToolbar, _gridClasses, ServiceProvider);
				_controlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	

				this.Controls.Add(_controlGroup);
				_gridClasses.BringToFront();
			}

			#endregion Ctor

			#region Initialization and termination

			/// <summary>
			/// Reads Classes as a CodeClassCollection; any other value leaves _codeClasses null.
			/// </summary>
			private void SetInitialValues()
			{
				object codeClasses = this.Properties["Classes"];
				_codeClasses = codeClasses as CodeClassCollection;
				RebindGrid();
			}

			#endregion Initialization and termination

			/// <summary>
			/// The grid is hidden while its data source is replaced and shown again in the finally
			/// block, even if binding throws.
			/// </summary>
			private void RebindGrid()
			{
				_gridClasses.Hide();
				try
				{
					System.ComponentModel.PropertyDescriptor prop = this.Properties.GetPropertyDescriptor("Classes");
					_designCodeClasses = new DesignCodeClassCollection(Report, prop, _codeClasses);
					_gridClasses.DataSource = _designCodeClasses;
					OnItemChanged();
				}
				finally
				{
					_gridClasses.Show();
				}
			}
			/// <summary>
			/// Removes the selected class from the wrapper collection; a row index at or past Count
			/// is ignored.
			/// </summary>
			private void RemoveCodeClass()
			{
				if (_gridClasses.CurrentRow.Index < _designCodeClasses.Count)
				{
					_designCodeClasses.Remove(_designCodeClasses[_gridClasses.CurrentRow.Index]);
				}
			}

			/// <summary>
			/// A row counts as empty only when its item exists and both ClassName and InstanceName
			/// are empty, so a row with just one name filled can still be deleted.
			/// </summary>
			private bool IsNullOrEmptyRow(int rowIndex)
			{
				if (_designCodeClasses.Count < rowIndex)
				{
					return true;
				}

				DesignCodeClass item = _designCodeClasses[rowIndex];

				if (item == null || string.IsNullOrEmpty(item.ClassName))
				{
					if (item != null &&  string.IsNullOrEmpty(item.InstanceName))
					{
						return true;
					}

					return false;
				}

				return false;
			}

			public ICollection GetEntries()
			{
				return this._designCodeClasses;
			}

			public event EventHandler ItemChanged;

			private void OnItemChanged()
			{
				this.ItemChanged?.Invoke(this, EventArgs.Empty);
			}

			public void Delete()
			{
				if (!_isInitialized)
					return;

				RemoveCodeClass();
			}

			/// <summary>
			/// Also false before _designCodeClasses has been bound.
			/// </summary>
			public bool CanDelete
			{
				get
				{
					if (_gridClasses?.CurrentRow == null || _designCodeClasses == null)
						return false;

					int currentRow = _gridClasses.CurrentRow.Index;

					return (currentRow >= 0 && currentRow < _designCodeClasses.Count) 

						&& (!IsNullOrEmptyRow(currentRow));
				}
			}
		}

		#endregion
	}
}
