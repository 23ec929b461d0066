/*
 * Provides a user control that lists a report's layers in a grid with a toolbar above it for
 * adding, removing, bringing to front and sending to back. The grid, the current report, the
 * designer link, selection events and colour hooks all belong to an inner LayerPanel, and this
 * control forwards to it. A toolbar click runs the matching designer action through the panel's
 * designer service and then refreshes the enabled state of the buttons. The panel calls back
 * through UpdateUIAction so that the toolbar follows report changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using DataGridView = GrapeCity.ActiveReports.Design.Win.Internal.ThemedDataGridView;
using BorderStyle = System.Windows.Forms.BorderStyle;
using DataGridViewCellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle;
using DataGridViewColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode;
using DataGridViewContentAlignment = System.Windows.Forms.DataGridViewContentAlignment;
using DataGridViewHeaderBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle;
using DockStyle = System.Windows.Forms.DockStyle;
using LeftRightAlignment = System.Windows.Forms.LeftRightAlignment;
using ARClass1 = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel;
using ARClass4 = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using ARClass5 = GrapeCity.ActiveReports.Design.Resources.Images;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design
{
	[LocalizedDescriptionAttribute2("Desc_LayerList")]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.CommonResources), "CommonResources.LayerList.bmp")]
	public sealed class LayerList : System.Windows.Forms.UserControl, IObservableColorableControl, IColorableControl
	{
		private LayerPanel listBase;
		private ToolbarEx _collectionToolbar;
		private ToolbarButton _btnNew;
		private ToolbarButton _btnRemove;
		private ToolbarButton _btnSendToBack;
		private ToolbarButton _btnBringToFront;

		#region Constructors
		public LayerList()
			: this(null)
		{
		}

		/// <summary>
		/// A null theme manager is passed straight through to the panel and the toolbar.
		/// </summary>
		public LayerList(IThemeManager? themeManager)
		{
			InitializeComponent(themeManager);
			this.Font = DefaultFontFactory.ApplicationDefaultFont;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			// Scaling is measured against 96 DPI, so layouts grow in proportion on higher-DPI
			// screens.
			this.AutoScaleDimensions = new SizeF(96F, 96F);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the UI handling object.
		/// </summary>
		[ComVisible(false)]
		[Category("Designer")]
		[LocalizedDescriptionAttribute2("Desc_ReportExplorer_ReportDesigner")]
		public Designer? ReportDesigner
		{
			get
			{
				// The designer is stored on the inner panel and not on this control.
				return listBase.ReportDesigner;
			}
			set
			{
				listBase.ReportDesigner = value;
			}
		}
		#endregion

		#region Events
		public event Action<LayerSelectionChangedEventArgs> SelectionChanged
		{
			add
			{
				// Handlers are attached directly to the panel's event, so the panel raises them
				// itself.
				listBase.SelectionChanged += value;
			}
			remove
			{
				listBase.SelectionChanged -= value;
			}
		}
		#endregion

		#region Public methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UpdateSizeOfDataGrid() => listBase.UpdateSizeOfDataGrid();

		/// <summary>
		/// Builds the grid with name, visibility and lock columns, and adds a data-field visibility
		/// column only for the Professional or Trial license level. The toolbar's service provider
		/// looks up services through the current report's site and returns null while no report is
		/// loaded. For that reason the toolbar starts disabled, and UpdateUIAction enables it once
		/// a report is present.
		/// </summary>
		private void InitializeComponent(IThemeManager theme = null)
		{
			var headerItems = new Dictionary<string, ColumnSettings>()
			{
				[LayerPanel.LayerNameProperty] = new ColumnSettings
				{
					HeaderText = ARClass4.LayerNameColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleLeft
				},
				[LayerPanel.LayerDesignerVisibleProperty] = new ColumnSettings
				{
					HeaderText = ARClass4.LayerVisibilityColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleCenter
				},
				[LayerPanel.LayerDesignerLockProperty] = new ColumnSettings
				{
					HeaderText = ARClass4.LayerLockColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleCenter
				},
			};

			if (GrapeCity.ActiveReports.Design.Win.Internal.DesignExtensions.IsProfessionalOrTrial(GrapeCity.ActiveReports.Design.Win.Internal.LicenseInfo.LicenseLevel))
			{
				headerItems.Add(LayerPanel.LayerDesignerDataFieldVisibleProperty, new ColumnSettings
				{
					HeaderText = ARClass4.LayerDataFieldVisibleColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleCenter
				});
			}

			listBase = new LayerPanel(headerItems, theme);
			listBase.DataGridView.BorderStyle = BorderStyle.None;
			listBase.DataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			listBase.DataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			listBase.DataGridView.EnableHeadersVisualStyles = false;
			listBase.DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

			listBase.UpdateUIAction = () =>
			{
				_collectionToolbar.Enabled = listBase.Report != null;
				this.UpdateButtonState();
			};

			listBase.Dock = DockStyle.Fill;
			listBase.Location = new Point(0, 0);
			listBase.Name = "listBase";
			listBase.TabIndex = 0;

			//
			// Toolbar
			//
			var serviceProvider = new LayerPanel.DelegateServiceProvider(type => listBase.Report == null ? null : listBase.Report.Component.Site.GetService(type));
			_collectionToolbar = new ToolbarEx(serviceProvider, theme);
			_collectionToolbar.AccessibleName = ARClass1.ToolbarName;
			_collectionToolbar.Enabled = false;

			//
			// btnNew
			//
			_btnNew = new ToolbarButton(serviceProvider);
			_btnNew.Image = ARClass1.Add;
			_btnNew.Text = ARClass1.NewButtonText;
			_btnNew.Alignment = LeftRightAlignment.Left;
			_btnNew.Control.AccessibleName = ARClass1.NewButtonName;

			//
			// btnRemove
			//
			_btnRemove = new ToolbarButton(serviceProvider);
			_btnRemove.Image = ARClass1.Remove;
			_btnRemove.Text = ARClass1.RemoveButtonText;
			_btnRemove.Alignment = LeftRightAlignment.Left;
			_btnRemove.Control.AccessibleName = ARClass1.RemoveButtonName;


			//
			// _btnBringToFront
			//
			_btnBringToFront = new ToolbarButton(serviceProvider);
			_btnBringToFront.Image = ARClass5.CmdBringToFront;
			_btnBringToFront.Text = ARClass4.cbBringToFront;
			_btnBringToFront.Alignment = LeftRightAlignment.Left;
			_btnBringToFront.Control.AccessibleName = ARClass1.BringToFrontButtonName;

			//
			// _btnSendToBack
			//
			_btnSendToBack = new ToolbarButton(serviceProvider);
			_btnSendToBack.Image = ARClass5.CmdSendToBack;
			_btnSendToBack.Text = ARClass4.cbSendToBack;
			_btnSendToBack.Alignment = LeftRightAlignment.Left;
			_btnSendToBack.Control.AccessibleName = ARClass1.SendToBackButtonName;

			_collectionToolbar.Items.Add(_btnNew);
			_collectionToolbar.Items.Add(_btnRemove);
			_collectionToolbar.Items.Add(_btnBringToFront);
			_collectionToolbar.Items.Add(_btnSendToBack);
			_collectionToolbar.ItemCommand += this.CollectionToolbarItemCommand;
			this.UpdateButtonState();

			_collectionToolbar.Dock = DockStyle.Top;

			Controls.Add(listBase);
			Controls.Add(_collectionToolbar);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The toolbar handler is detached when the control is disposed; base.Dispose
					// still runs in the finally block even if this step throws.
					_collectionToolbar.ItemCommand -= this.CollectionToolbarItemCommand;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void UpdateButtonState()
		{
			// Each button's state is asked for separately, so a single action can be unavailable
			// while the others stay enabled.
			_btnNew.Enabled = QueryActionEnabled(DesignerAction.AddLayer);
			_btnRemove.Enabled = QueryActionEnabled(DesignerAction.DeleteLayer);
			_btnBringToFront.Enabled = QueryActionEnabled(DesignerAction.LayerBringToFront);
			_btnSendToBack.Enabled = QueryActionEnabled(DesignerAction.LayerSendToBack);
		}

		private bool QueryActionEnabled(DesignerAction action)
		{
			// A button is enabled only when a designer service exists, that service allows the
			// action, and the report is not a content report. The report is checked only after the
			// service has agreed.
			return (listBase.DesignerService?.QueryActionEnabled(action) ?? false) && !listBase.Report!.IsContentReport;
		}

		private void CollectionToolbarItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
		{
			// The checks are independent and each matches one button, so exactly one action runs
			// for a given button.
			if (e.Item == _btnNew)
			{
				listBase.DesignerService?.ExecuteAction(DesignerAction.AddLayer);
			}
			if (e.Item == _btnRemove)
			{
				listBase.DesignerService?.ExecuteAction(DesignerAction.DeleteLayer);
			}
			if (e.Item == _btnBringToFront)
			{
				listBase.DesignerService?.ExecuteAction(DesignerAction.LayerBringToFront);
			}
			if (e.Item == _btnSendToBack)
			{
				listBase.DesignerService?.ExecuteAction(DesignerAction.LayerSendToBack);
			}
			// An action can change the number or order of layers, so the button states are
			// recomputed after every command.
			UpdateButtonState();
		}
		#endregion

		#region Implementation
		internal DdrDesigner.Designers.ReportDesigner.LayerDesigner SelectedLayer => listBase.SelectedLayer;

		internal ICoreSelectionTrackService SelectionService => listBase.SelectionService;
		

		/// <summary>
		/// These accessors expose the panel's grid and visibility flag so tests can inspect them.
		/// </summary>
		internal DataGridView FOR_TESTS_ONLY_DataGrid => listBase.DataGridView;


		internal bool FOR_TESTS_ONLY_Visible => listBase._visible;
		#endregion

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged { get => ((IObservableColorableControl)listBase).ColorsChanged; set => ((IObservableColorableControl)listBase).ColorsChanged = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors { get => ((IColorableControl)listBase).ReApplyColors; set => ((IColorableControl)listBase).ReApplyColors = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls()
		{
			// The child controls and colourable elements are also taken from the panel, so this
			// wrapper adds none of its own.
			return ((IColorableControl)listBase).GetChildControls();
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements()
		{
			return ((IColorableControl)listBase).GetElements();
		}
	}
}
