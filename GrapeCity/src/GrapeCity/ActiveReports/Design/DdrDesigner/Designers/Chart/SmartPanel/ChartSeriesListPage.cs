/*
 * Lists a chart's series in a list box paired with a collection toolbar, with a child smart panel
 * below it for editing the selected series. The constructor reads the designer's "ChartData"
 * shadow property and binds it, and the toolbar calls back into the add, delete and move members.
 * Those members change the collection inside a nesting counter that holds back selection
 * notifications. When the outermost EndUpdate brings the counter to zero, any pending change
 * raises ItemChanged and SelectedChartSeriesChanged. Layout puts the child panel under the control
 * group and caches the resulting size until the next OnLayout clears it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal sealed class ChartSeriesListPage : ChartPageBase, ILayoutElement, ISortableCollectionWithAddEditor, ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
	{
		public ChartSeriesListPage(ChartDesigner designer) : base(designer, "SeriesValues_Panel")
		{
			_supressSelectedChartSeriesChanged=0;
			_isSelectedChartSeriesChangePending=false;
			var seriesprop=ChartDesigner.ShadowProperties["ChartData"];
			var seriesData=seriesprop.GetValue(designer) as DesignChartData;
			if (seriesData!=null)
			{
				// The list box does not exist yet, so the BindListBox inside SetSeries returns
				// early; the data is bound at the end of the constructor instead.
				SetSeries(seriesData);
			}

			InitializeComponent();

			BindListBox();
		}

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion IDisposable Members

		#region Component Designer generated code

		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.CollectionToolbar _collectionToolbar;
        private ListBoxEx lstChartSeries;
		private AssociatedControlGroup _controlGroup;

		private IContainer components;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._isInitialized=false;
			using (new SuspendLayoutTransaction(this))
			{
				this.components=new System.ComponentModel.Container();
				this.lstChartSeries = new ListBoxEx(this.ServiceProvider, null);
                this._collectionToolbar = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.CollectionToolbar(this, this.ServiceProvider);
                this.childPanel = new SmartPanelControl(ServiceProvider);

				this.SuspendLayout();
				// 
				// lstChartSeries
				// 
				this.lstChartSeries.BorderStyle=System.Windows.Forms.BorderStyle.None;
                this.lstChartSeries.IntegralHeight=false;
                this.lstChartSeries.TabIndex=0;
				this.lstChartSeries.SelectedIndexChanged+=new System.EventHandler(this.lstChartSeries_SelectedIndexChanged);
				// 
				// childPanel
				// 
				this.childPanel.WizardGroup=ChartSmartPanelBuilder.BuildSeriesValuesChildSmartPanel(this, this.ChartDesigner);
				this.childPanel.Style=SmartPanelStyle.DocumentView;
				this.childPanel.Enabled=false;
				// 
				// groupControls and buttons
				// 
				this._controlGroup = new AssociatedControlGroup(_collectionToolbar, this.lstChartSeries, this.ServiceProvider);
				this._controlGroup.BorderStyle=System.Windows.Forms.BorderStyle.FixedSingle;
				// 
				// ChartSeriesListControl
				// 
                this.Controls.Add(this._controlGroup);
                this.Controls.Add(this.childPanel);

                this.ResumeLayout(false);
				this._isInitialized=true;
			}
		}

		#endregion //Component Designer generated code

		public void SetSeries(DesignChartData chartSeries)
		{
			_chartSeries=chartSeries;
			BindListBox();
		}

		public DesignChartSeries SelectedChartSeries
		{
			get
			{
				int selIdx=lstChartSeries.SelectedIndex;
				// When there is no selection (index -1) but at least one series exists, the first
				// series is returned, so callers get a series whenever the collection is not
				// empty.
				if (ChartSeries==null || ChartSeries.Count==0 || selIdx>ChartSeries.Count)
				{
					return null;
				}
				else if (selIdx==-1 && ChartSeries.Count > 0)
				{
					return ChartSeries[0];
				}
				return ChartSeries[selIdx];
			}
        }

        /// <summary>
        /// A missing selection counts as index 0, and that index is read from the StaticSeries of
        /// the first grouping whose static series list is not empty. The result is null when no
        /// grouping has static series.
        /// </summary>
        public DesignStaticMember SelectedSeriesStaticMember
        {
            get
            {
                int selIdx = lstChartSeries.SelectedIndex;
                if (selIdx == -1)
                {
                    selIdx = 0;
                }
                var seriesGroupings = (DesignSeriesGroupings)ChartDesigner.ShadowProperties["SeriesGroupings"]
                    .GetValue(ChartDesigner.ReportItem);
                foreach (DesignSeriesGrouping seriesGrouping in seriesGroupings)
                {
                    if (seriesGrouping.StaticSeries != null && seriesGrouping.StaticSeries.Count > 0)
                    {
                        return seriesGrouping.StaticSeries[selIdx];
                    }
                }

                return null;
            }
        }
		
		/// <summary>
		/// Calls nest, so every BeginUpdate must be matched by an EndUpdate. Only the outermost
		/// EndUpdate can flush a held-back notification.
		/// </summary>
		private void BeginUpdate()
		{
			_supressSelectedChartSeriesChanged++;
		}
		private void EndUpdate()
		{
			_supressSelectedChartSeriesChanged--;
			if (_supressSelectedChartSeriesChanged==0)
			{
				if (_isSelectedChartSeriesChangePending)
				{
					OnSelectedChartSeriesChanged();
				}
			}
		}

		public event EventHandler SelectedChartSeriesChanged;
		/// <summary>
		/// The child panel's enabled state changes at once even while notifications are held back.
		/// Only the events are deferred, by setting the pending flag.
		/// </summary>
		private void OnSelectedChartSeriesChanged()
		{
			childPanel.Enabled=lstChartSeries.SelectedIndex>-1;
			if (_supressSelectedChartSeriesChanged>0)
			{
				_isSelectedChartSeriesChangePending=true;
			}
			else
			{
				OnItemChanged();
				if (SelectedChartSeriesChanged!=null)
				{
					SelectedChartSeriesChanged(this, EventArgs.Empty);
				}
				_isSelectedChartSeriesChangePending=false;
			}
		}

		#region Layout

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			if (lstChartSeries==null)
			{
				return;
			}
			// Clearing the cache forces DoLayout to measure again instead of returning the old
			// size.
			_cachedSize=Size.Empty;
			DoLayout();
		}

		/// <summary>
		/// Before initialization this returns the cached value, which starts as Size.Empty. For
		/// example, with the control group's bottom at 100 and a gap of 4, the child panel starts
		/// at y = 110 and fills the remaining client height. The desired height is then the panel's
		/// bottom.
		/// </summary>
		private Size DoLayout()
		{
			if (_isInitialized)
			{
				if (_cachedSize==Size.Empty)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						int gap=LayoutUtils.GetGap(ControlRendering, _controlGroup, childPanel);
						int y=_controlGroup.Bottom + gap + 6;
                        var ctrlMargin = LayoutUtils.GetIndention(ControlRendering, childPanel);
                        childPanel.SetBounds(ctrlMargin, y, ClientSize.Width - ctrlMargin, ClientSize.Height - y);
                        y = childPanel.Bottom;

                        _cachedSize=new Size(ClientSize.Width, y);
					}
				}
			}
			return _cachedSize;
		}

		Size ILayoutElement.GetDesiredSize(Size constrainingSize)
		{
			// The constraining size is ignored; the width always comes from the current client
			// size.
			return DoLayout();
		}

		protected override void OnIsActiveChanged()
		{
			base.OnIsActiveChanged ();
			// Passes this page's active state on to the wizard step that is currently shown.
			if( childPanel.WizardGroup.CurrentStep != null )
				childPanel.WizardGroup.CurrentStep.IsActive = this.IsActive;
		}

		#endregion

		private void lstChartSeries_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OnSelectedChartSeriesChanged();
		}
		#region BindControls
		private void BindListBox()
		{
			if(lstChartSeries == null)
				return;

			lstChartSeries.DisplayMember = "DesignLabel";
			// Rebinding happens on every SetSeries call, so the list always shows the collection
			// currently held in _chartSeries.
			lstChartSeries.DataSource = ChartSeries;
			SetChildPanelEnabledState();
		}
		private void SetChildPanelEnabledState()
		{
			// With no series there is nothing to edit, so the panel stays disabled.
			childPanel.Enabled=ChartSeries!=null && ChartSeries.Count>0;
		}
		#endregion

		#region ISortableCollectionEditor Members
		public bool CanDelete
		{
			get
			{
				return lstChartSeries.SelectedIndex >= 0;
			}
		}

		public ICollection GetEntries()
		{
			return ChartSeries;
		}
		public event EventHandler ItemChanged;
		private void OnItemChanged()
		{
			var changed = ItemChanged;
			if (changed != null)
				changed(this, System.EventArgs.Empty);
		}
		public bool CanMoveDown
		{
			get
			{
				// True unless the selection is already the last item.
				return lstChartSeries.SelectedIndex < lstChartSeries.Items.Count - 1;
			}
		}
		public void MoveUp()
		{
			if (!CanMoveUp)
				return;

			var oldSelIdx=lstChartSeries.SelectedIndex;
			// The outer suppression makes the list-index change and the explicit notification
			// below produce a single notification, raised by EndUpdate once the move is complete.
			BeginUpdate();

			lstChartSeries.BeginUpdate();
			try
			{
				// Arguments are evaluated left to right, so selection 3 becomes Move(3, 2). The
				// list selection then moves to 2, following the moved item.
				ChartSeries.Move(oldSelIdx, --oldSelIdx);
				lstChartSeries.SelectedIndex--;
				OnSelectedChartSeriesChanged();
			}
			finally
			{
				lstChartSeries.EndUpdate();
				EndUpdate();
			}
		}
		public void MoveDown()
		{
			if (CanMoveDown == false)
				return;

			var oldSelIdx=lstChartSeries.SelectedIndex;
			BeginUpdate();

			lstChartSeries.BeginUpdate();
			try
			{
				ChartSeries.Move(oldSelIdx, ++oldSelIdx);
				lstChartSeries.SelectedIndex++;
				OnSelectedChartSeriesChanged();
			}
			finally
			{
				lstChartSeries.EndUpdate();
				EndUpdate();
			}
		}
		#endregion ISortableCollectionEditor Members

		#region ICollectionWithAddEditor Members
		public void AddItem()
		{
			// Resets the child panel to its first step so the new series is edited from the start;
			// the series is appended and selected as the last item.
			childPanel.WizardGroup.CurrentStepIndex=0;
			BeginUpdate();

			lstChartSeries.BeginUpdate();
			try
			{
				ChartSeries.AddNewChartSeries();
				var newIdx=lstChartSeries.Items.Count-1;
				lstChartSeries.SelectedIndex=newIdx;
				OnSelectedChartSeriesChanged();
			}
			finally
			{
				lstChartSeries.EndUpdate();
				EndUpdate();
			}
		}

		public void Delete()
		{
			if (!CanDelete)
			{
				return;
			}

		    var selIdx=lstChartSeries.SelectedIndex;

			BeginUpdate();

			lstChartSeries.BeginUpdate();
			try
			{
				ChartSeries.RemoveAt(selIdx, true);

				// After removal the selection stays at the same index, which now holds the next
				// item. For example, deleting index 0 of 3 selects index 0. Deleting the last
				// item, index 2 of 3, selects the new last item, index 1. Emptying the list sets
				// the selection to -1.
				if (lstChartSeries.Items.Count>0 && selIdx >= lstChartSeries.Items.Count)
				{
					lstChartSeries.SelectedIndex=lstChartSeries.Items.Count-1;
				}
				else
				{
					lstChartSeries.SelectedIndex=(lstChartSeries.Items.Count==0) ? -1 : selIdx;
				}

				OnSelectedChartSeriesChanged();
			}
			finally
			{
				lstChartSeries.EndUpdate();
				EndUpdate();
			}
		}

		public bool CanMoveUp
		{
			get
			{
				return lstChartSeries.SelectedIndex>0;
			}
		}

		/// <summary>
		/// May be null when the constructor found no ChartData and SetSeries has not been called
		/// since.
		/// </summary>
		private DesignChartData ChartSeries
		{
			get
			{
				return _chartSeries;
			}
		}
		private SmartPanelControl childPanel;
		#endregion //ICollectionWithAddEditor Members

		private bool _isInitialized;
		private DesignChartData _chartSeries;
		private int _supressSelectedChartSeriesChanged;
		private bool _isSelectedChartSeriesChangePending;
		private Size _cachedSize=System.Drawing.Size.Empty;

		public override Guid UserContext
		{
			get
			{
				// The context follows whichever wizard step the child panel currently shows.
				return childPanel.WizardGroup.CurrentStep.Page.UserContext;
			}
		}
	}
}
