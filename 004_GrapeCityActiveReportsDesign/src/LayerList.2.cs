/*
 * Wraps a LayerPanel grid with a toolbar of New, Remove, Bring to Front and Send to Back buttons,
 * building both in code. The column settings cover layer name, visibility and lock, plus a
 * data-field-visible column when the license level is professional or trial. Toolbar clicks run
 * the matching designer action through listBase.DesignerService and then re-query each button's
 * enabled state. listBase's UpdateUIAction enables the whole toolbar only while a report is set;
 * report, selection and theming members forward to listBase.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using LicenseContext = GrapeCity.ActiveReports.Design.Win.Internal.LicenseContext;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents a layer list control to work with layers of a report in ReportDesigner.
	/// </summary>
	[LocalizedDescription("Desc_LayerList")]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.LayerList.bmp")]
	public sealed partial class LayerList : UserControl, IObservableColorableControl
	{
		/// <summary>
		/// Passes a null theme manager, which InitializeComponent forwards to the panel and the
		/// toolbar.
		/// </summary>
		public LayerList() : this(null)
		{
		}

		/// <summary>
		/// Scaling is declared against 96 DPI, so on a 144 DPI display the layout is scaled by a
		/// factor of 1.5.
		/// </summary>
		public LayerList(IThemeManager themeManager)
		{
			InitializeComponent(themeManager);
			Font = DefaultFontFactory.ApplicationDefaultFont;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);
		}

		/// <summary>
		/// Indicates the report which layers will be edited.
		/// </summary>
		[ComVisible(false)]
		[Category("Designer")]
		[LocalizedDescription("Desc_ReportExplorer_ReportDesigner")]
		public Designer ReportDesigner
		{
			get { return listBase.ReportDesigner; }
			set { listBase.ReportDesigner = value; }
		}

		/// <summary>
		/// Occurs when selection in LayerList was changed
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

		/// <summary>
		/// The service provider resolves services from the current report component's site on each
		/// request and yields null while no report is set. The toolbar starts disabled until
		/// listBase's UpdateUIAction sees a report. It is added to Controls after the fill-docked
		/// panel, and WinForms docks later-added controls first, so the toolbar claims the top
		/// strip and the panel fills the rest.
		/// </summary>
		private void InitializeComponent(IThemeManager themeManager = null)
		{
			var dialogService = new LayerPanel.DelegateServiceProvider(type => listBase.Report?.Component.Site.GetService(type));
			var columnSettings = new Dictionary<string, ColumnDescriptor>
			{
				{
					LayerPanel.LayerNameProperty, new ColumnDescriptor
					{
						HeaderText = CommonResources.LayerNameColumnHeader,
						Alignment = DataGridViewContentAlignment.MiddleLeft
					}
				},

				{
					LayerPanel.LayerDesignerVisibleProperty, new ColumnDescriptor
					{
						HeaderText = CommonResources.LayerVisibilityColumnHeader,
						Alignment = DataGridViewContentAlignment.MiddleCenter
					}
				},

				{
					LayerPanel.LayerDesignerLockProperty, new ColumnDescriptor
					{
						HeaderText = CommonResources.LayerLockColumnHeader,
						Alignment = DataGridViewContentAlignment.MiddleCenter
					}
				}
			};

			if (LicenseChecker.IsProfessionalOrTrial(LicenseContext.LicenseLevel))
			{
				columnSettings.Add(LayerPanel.LayerDesignerDataFieldVisibleProperty, new ColumnDescriptor
				{
					HeaderText = CommonResources.LayerDataFieldVisibleColumnHeader,
					Alignment = DataGridViewContentAlignment.MiddleCenter,
				});
			}
			listBase = new LayerPanel(columnSettings, themeManager);

			listBase.DataGridView.BorderStyle = BorderStyle.None;
			listBase.DataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			listBase.DataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			listBase.DataGridView.EnableHeadersVisualStyles = false;
			listBase.DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			listBase.UpdateUIAction = () =>
			{
				_collectionToolbar.Enabled = listBase.Report != null;
				UpdateButtonState();
			};

			listBase.Dock = DockStyle.Fill;
			listBase.Location = new Point(0, 0);
			listBase.Name = "listBase";
			listBase.TabIndex = 0;

			_collectionToolbar = new ToolbarEx(dialogService, themeManager);
			_collectionToolbar.AccessibleName = CommonSmartPanel.ToolbarName;
			_collectionToolbar.Enabled = false;
			_btnNew = new ToolbarButton(dialogService)
			{
				Image = CommonSmartPanel.Add,
				Text = CommonSmartPanel.NewButtonText,
				Alignment = LeftRightAlignment.Left,
			};
			_btnNew.Control.AccessibleName = CommonSmartPanel.NewButtonName;
			_btnRemove = new ToolbarButton(dialogService)
			{
				Image = CommonSmartPanel.Remove,
				Text = CommonSmartPanel.RemoveButtonText,
				Alignment = LeftRightAlignment.Left,
			};
			_btnRemove.Control.AccessibleName = CommonSmartPanel.RemoveButtonName;
			_btnBringToFront = new ToolbarButton(dialogService)
			{
				Image = Images.CmdBringToFront,
				Text = CommonResources.cbBringToFront,
				Alignment = LeftRightAlignment.Left,
			};
			_btnBringToFront.Control.AccessibleName = CommonSmartPanel.BringToFrontButtonName;
			_btnSendToBack = new ToolbarButton(dialogService)
			{
				Image = Images.CmdSendToBack,
				Text = CommonResources.cbSendToBack,
				Alignment = LeftRightAlignment.Left,
			};
			_btnSendToBack.Control.AccessibleName = CommonSmartPanel.SendToBackButtonName;
			_collectionToolbar.Items.Add(_btnNew);
			_collectionToolbar.Items.Add(_btnRemove);
			_collectionToolbar.Items.Add(_btnBringToFront);
			_collectionToolbar.Items.Add(_btnSendToBack);
			_collectionToolbar.ItemCommand += CollectionToolbarItemCommand;
			UpdateButtonState();

			_collectionToolbar.Dock = DockStyle.Top;

			Controls.Add(listBase);
			Controls.Add(_collectionToolbar);
		}

		/// <summary>
		/// Detaches the toolbar command handler while disposing; the finally block makes
		/// base.Dispose run even if that step throws.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			try
			{
				if (disposing)
				{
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

		/// <summary>
		/// Returns false without a designer service. IsContentReport is checked only when the
		/// service reports the action enabled, and a content report disables every button.
		/// </summary>
		private bool QueryActionEnabled(DesignerAction action) => (listBase.DesignerService?.QueryActionEnabled(action) ?? false) && !listBase.Report.IsContentReport;

		/// <summary>
		/// Matches the clicked item by reference against the four buttons and runs that button's
		/// action. Any other item runs nothing, but the button states are still refreshed.
		/// </summary>
		private void CollectionToolbarItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
		{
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
			UpdateButtonState();
		}

		internal DdrDesigner.Designers.ReportDesigner.LayerDesigner SelectedLayer => listBase.SelectedLayer;
		internal ICoreSelectionTrackService SelectionService => listBase.SelectionService;

		/// <summary>
		/// Exposes the inner grid and the panel's visibility flag to tests.
		/// </summary>
		internal LayerDataGrid FOR_TESTS_ONLY_DataGrid => listBase.DataGridView;
		internal bool FOR_TESTS_ONLY_Visible => listBase._visible;

		#region Color Themes
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action ColorsChanged
		{
			get => ((IObservableColorableControl)listBase).ColorsChanged;
			set => ((IObservableColorableControl)listBase).ColorsChanged = value;
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action<IColorableControl> ReApplyColors
		{
			get => ((IColorableControl)listBase).ReApplyColors;
			set => ((IColorableControl)listBase).ReApplyColors = value;
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public IEnumerable<IColorableControl> GetChildControls() => ((IColorableControl)listBase).GetChildControls();

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public IEnumerable<ColorableElement> GetElements() => ((IColorableControl)listBase).GetElements();
		#endregion
	}
}
