/*
 * A layer grid filling the control sits above a bottom toolbar with add, remove, bring-to-front
 * and send-to-back buttons. A wrapped grid object holds the designer, selection, event and
 * coloring state, and this control forwards those members to it. A toolbar click runs the matching
 * designer action through the wrapper's designer service and then refreshes which buttons are
 * enabled. Toolbar services come from the attached report's site, so they return null until a
 * report is attached.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design
{
	[DesignerDescription("Desc_LayerList")]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.LayerList.bmp")]
	public sealed class LayerList : UserControl, IObservableColorableControl, IColorableControl
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="LayerList"/> class.
		/// </summary>
		public LayerList() : this(null)
		{
		}

		private LayerListBase listBase;

		private ToolbarEx _collectionToolbar;
		private ToolbarButton _btnNew, _btnRemove, _btnSendToBack, _btnBringToFront;
		/// <summary>
		/// Icon size in pixels, 16 at 96 DPI; it is rescaled when the handle is created.
		/// </summary>
		private int _imageSize = 16;
		/// <summary>
		/// Reloading icons only for a new handle lets a recreated window pick up a changed DPI
		/// without redoing the work for the same handle.
		/// </summary>
		private IntPtr _lastHandle = IntPtr.Zero;

		public LayerList(IThemeManager themeManager)
		{
			// This must run first because it creates listBase, which every forwarding member below
			// dereferences.
			InitializeComponent(themeManager);

			Font = DefaultFontFactory.ApplicationDefaultFont;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);
		}

		/// <summary>
		///  Raises the HandleCreated event.
		/// </summary>
		/// <param name="e"> An EventArgs that contains the event data. </param>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			if (Handle == _lastHandle)
				return;
			_lastHandle = Handle;

			if (!DesignMode)
			{
				// The cast truncates, so scale 1.25 gives 20 and 1.75 gives 28; the nearest
				// available icon image is then chosen for that size.
				_imageSize = (int)(16f * DpiScaler.GetScaleFactor(this));

				_btnNew.Image = CommandIcons.CmdCommonAdd.GetNearestImage(_imageSize);
				_btnRemove.Image = CommandIcons.CmdCommonDelete.GetNearestImage(_imageSize);
				_btnSendToBack.Image = CommandIcons.cmdidSendToBack.GetNearestImage(_imageSize);
				_btnBringToFront.Image = CommandIcons.cmdidBringToFront.GetNearestImage(_imageSize);
			}
		}

		/// <summary>
		///  Gets or sets the designer associated with this control.
		/// </summary>
		[
		ComVisible(false),
		Category("Designer"),
		DesignerDescription("Desc_ReportExplorer_ReportDesigner"),
		]
		public Designer ReportDesigner
		{
			get { return listBase.ReportDesigner; }
			set { listBase.ReportDesigner = value; }
		}

		/// <summary>
		/// Handlers attach straight to the wrapper's event, so removing them here removes them
		/// there.
		/// </summary>
		public event Action<LayerSelectionChangedEventArgs> SelectionChanged
		{
			add { listBase.SelectionChanged += value; }
			remove { listBase.SelectionChanged -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UpdateSizeOfDataGrid()
		{
			listBase.UpdateSizeOfDataGrid();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UpdateDpiSizes()
		{
			this._btnNew.IsScaledImage = true;
			this._btnRemove.IsScaledImage = true;
			this._btnSendToBack.IsScaledImage = true;
			this._btnBringToFront.IsScaledImage = true;
		}

		/// <summary>
		/// The data-field visibility column is added only for professional or trial license levels.
		/// The grid is added before the bottom-docked toolbar so that WinForms docks the toolbar's
		/// strip first and the grid fills the rest. The initial button refresh runs before any
		/// report is attached, so every button starts disabled.
		/// </summary>
		private void InitializeComponent(IThemeManager themeManager = null)
		{
			// Используются сервисы из дочернего дизайнера, поэтому проксируем их запросы
			var services = new LayerListBase.DelegatingServiceProvider(t => listBase.Report?.Component.Site.GetService(t));

			var columns = new Dictionary<string, CustomGridViewColumnDescriptor>
			{
				[LayerListBase.LayerNameProperty] = new CustomGridViewColumnDescriptor
				{
					HeaderText = CommonResources.LayerNameColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleLeft,
				},
				[LayerListBase.LayerDesignerVisibleProperty] = new CustomGridViewColumnDescriptor
				{
					HeaderText = CommonResources.LayerVisibilityColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleCenter,
				},
				[LayerListBase.LayerDesignerLockProperty] = new CustomGridViewColumnDescriptor
				{
					HeaderText = CommonResources.LayerLockColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleCenter,
				},
			};

			// DataField visibility columns supported only in Professional licensing modes
			if (DesignerExtensions.IsProfessionalOrTrial(LicenseInfo.LicenseLevel))
				columns.Add(LayerListBase.LayerDesignerDataFieldVisibleProperty, new CustomGridViewColumnDescriptor
				{
					HeaderText = CommonResources.LayerDataFieldVisibleColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleCenter,
				});

			listBase = new LayerListBase(columns);
			listBase.DataGridView.BorderStyle = BorderStyle.None;
			listBase.DataGridView.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
			listBase.DataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
			listBase.DataGridView.EnableHeadersVisualStyles = false;
			listBase.DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;

			listBase.UpdateUIAction = () =>
			{
				_collectionToolbar.Enabled = listBase.Report != null;
				UpdateButtonState();
			};

			listBase.ColorsChanged += () =>
			{
				_collectionToolbar?.Invalidate();
				listBase.DataGridView.UpdateUI();
			};

			// 
			// listBase
			// 
			this.listBase.Dock = DockStyle.Fill;
			this.listBase.Location = new Point(0, 0);
			this.listBase.Name = "listBase";
			this.listBase.TabIndex = 0;

			//
			// _collectionToolbar
			//
			_collectionToolbar = new ToolbarEx(services, themeManager);
			_collectionToolbar.AccessibleName = Common.ToolbarName;
			_collectionToolbar.Enabled = false;

			_btnNew = new ToolbarButton(services)
			{
				Image = CommandIcons.CmdCommonAdd.GetNearestImage(_imageSize),
				Text = Common.NewButtonText,
				Alignment = LeftRightAlignment.Left
			};
			_btnNew.Control.AccessibleName = Common.NewButtonName;
			_btnRemove = new ToolbarButton(services)
			{
				Image = CommandIcons.CmdCommonDelete.GetNearestImage(_imageSize),
				Text = Common.RemoveButtonText,
				Alignment = LeftRightAlignment.Left
			};
			_btnRemove.Control.AccessibleName = Common.RemoveButtonName;
			_btnBringToFront = new ToolbarButton(services)
			{
				Image = CommandIcons.cmdidBringToFront.GetNearestImage(_imageSize),
				Text = CommonResources.cbBringToFront,
				Alignment = LeftRightAlignment.Left
			};
			_btnBringToFront.Control.AccessibleName = Common.BringToFrontButtonName;
			_btnSendToBack = new ToolbarButton(services)
			{
				Image = CommandIcons.cmdidSendToBack.GetNearestImage(_imageSize),
				Text = CommonResources.cbSendToBack,
				Alignment = LeftRightAlignment.Left
			};
			_btnSendToBack.Control.AccessibleName = Common.SendToBackButtonName;

			_collectionToolbar.Items.Add(_btnNew);
			_collectionToolbar.Items.Add(_btnRemove);
			_collectionToolbar.Items.Add(_btnBringToFront);
			_collectionToolbar.Items.Add(_btnSendToBack);
			_collectionToolbar.ItemCommand += CollectionToolbarItemCommand;
			UpdateButtonState();

			_collectionToolbar.Dock = DockStyle.Bottom;

			Controls.Add(listBase);
			Controls.Add(_collectionToolbar);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Unsubscribing happens only for managed disposal, and the finally block makes
				// base disposal run even if unsubscribing throws.
				if (disposing)
				{
					// ReSharper disable once DelegateSubtraction
					_collectionToolbar.ItemCommand -= CollectionToolbarItemCommand;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
			
		}

		private void UpdateButtonState()
		{
			_btnNew.Enabled = QueryActionEnabled(DesignerAction.AddLayer);
			_btnRemove.Enabled = QueryActionEnabled(DesignerAction.DeleteLayer);
			_btnBringToFront.Enabled = QueryActionEnabled(DesignerAction.LayerBringToFront);
			_btnSendToBack.Enabled = QueryActionEnabled(DesignerAction.LayerSendToBack);
		}

		private bool QueryActionEnabled(DesignerAction action)
		{
			// When the designer service is null, the result is false and Report is never read
			// because of the short-circuit; content reports disable every layer action.
			return (listBase.DesignerService?.QueryActionEnabled(action) ?? false) && !listBase.Report.IsContentReport;
		}

		private void CollectionToolbarItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
		{
			// The checks are independent ifs, but a click carries one item, so at most one action
			// runs.
			if (e.Item == _btnNew)
				listBase.DesignerService?.ExecuteAction(DesignerAction.AddLayer);
			if (e.Item == _btnRemove)
				listBase.DesignerService?.ExecuteAction(DesignerAction.DeleteLayer);
			if (e.Item == _btnBringToFront)
				listBase.DesignerService?.ExecuteAction(DesignerAction.LayerBringToFront);
			if (e.Item == _btnSendToBack)
				listBase.DesignerService?.ExecuteAction(DesignerAction.LayerSendToBack);

			// Running an action can change which actions are allowed, so button state is
			// re-queried after every command, including unmatched items.
			UpdateButtonState();
		}

		internal LayerDesigner SelectedLayer => listBase.SelectedLayer;

		internal ICoreSelectionTrackService SelectionService => listBase.SelectionService;

		internal CustomGridView FOR_TESTS_ONLY_DataGrid => listBase.DataGridView;
		/// <summary>
		/// Exposes the wrapper's internal visibility field for tests only.
		/// </summary>
		internal bool FOR_TESTS_ONLY_Visible => listBase._visible;

		#region IObservableColorableControl implementation

		/// <summary>
		/// Coloring members delegate to the wrapper, so theming reads and writes its callbacks and
		/// elements instead of this control's.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged
		{
			get => ((IObservableColorableControl)listBase).ColorsChanged;
			set => ((IObservableColorableControl)listBase).ColorsChanged = value;
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors
		{
			get => ((IColorableControl)listBase).ReApplyColors;
			set => ((IColorableControl)listBase).ReApplyColors = value;
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IColorableControl> GetChildControls() =>
			 ((IColorableControl)listBase).GetChildControls();

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<ColorableElement> GetElements() =>
			((IColorableControl)listBase).GetElements();
		#endregion
	}
}
