/*
 * Edits one aggregate encoding of a chart plot through a list of its value expressions with a
 * collection toolbar. Once a value exists, the page adds an expression editor for the selected
 * value, an aggregate editor, an optional show-values-name check box and an action editor,
 * rebuilding its Controls from scratch each time. Selection changes, adds, deletes, visibility
 * changes and check box toggles go through OnSelectedFieldChanged, which builds, tears down or
 * rebinds the editors and then raises ItemChanged; _encodingType only decides, in CanAdd, which
 * chart types allow adding.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotEncodingListPage : ChartPageBase, INonSortableCollectionWithWithControllableAddEditor
	{
		private AggregateEncodingDesigner _encoding;
		private ListBoxEx _fields;
		private CollectionToolbar _fieldsCollectionToolbar;
		private AssociatedControlGroup _fieldsControlGroup;
		private ControlGroupHeadingLabel _aggregateGroupLabel;
		private TypedValueEditor _fieldValue;
		private TypedValueEditor _aggregate;
		private TypedValueEditor _showValueName;
		private bool _valueEditorInitialized;
		private const string _expressionPropertyName = "Expression";
		private const string _aggregatePropertyName = "Aggregate";
		private const string _showValuesNamePropertyName = "ShowValuesName";
		private const string _expressionDesignerDisplayName = "Name";
		/// <summary>
		/// Selects which set of plot chart types CanAdd accepts.
		/// </summary>
		private readonly EncodingType _encodingType;

		public ChartPlotEncodingListPage(DvChartDesigner designer, AggregateEncodingDesigner encoding, EncodingType encodingType, string helpKeyword)
			: base(designer, helpKeyword)
		{
			_encodingType = encodingType;
			_encoding = encoding;
			InitializeComponent();
			// The editors need a selected value, so they are built only when the encoding already
			// has one.
			if (_fields.Items.Count > 0)
				InitializeValueEditor();
			VisibleChanged += OnVisibleChanged;
		}

		void OnVisibleChanged(object sender, EventArgs e)
		{
			// A list emptied while the page was hidden leaves stale editors; the change handler
			// takes them down.
			if (_fields.Items.Count == 0)
				if (_valueEditorInitialized)
					OnSelectedFieldChanged();
		
			if(_fieldsCollectionToolbar != null)
				this._fieldsCollectionToolbar.UpdateButtonState();
		}

		/// <summary>
		/// Clears Controls before adding the list group, so the page holds only the list and
		/// toolbar until editors are needed.
		/// </summary>
		private void InitializeComponent()
		{
			_fields = new ListBoxEx(ServiceProvider, null);
			_fields.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_fields.IntegralHeight = false;
			_fields.TabIndex = 0;
			_fields.SelectedIndexChanged += OnSelectedFieldIndexChanged;
			_fields.DataSource = _encoding.Values;
			_fields.DisplayMember = _expressionDesignerDisplayName;

			_fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);

			_fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _fields, ServiceProvider);
			_fieldsControlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

			using (new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
				this.Controls.Add(_fieldsControlGroup);
			}
		}

		private void InitializeValueEditor()
		{
			// Only this editor binds to the selected value; the aggregate, check box and action
			// editors bind to the encoding as a whole, so they stay valid when the selection
			// moves.
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ExpressionLabel, SelectedField, _expressionPropertyName);
			_aggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.DvChartSmartPanel.AggregateGroupLabel, _encoding, _aggregatePropertyName);
			_aggregateGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.DvChartSmartPanel.AggregateGroupLabel };
			var fieldsDesigner = this._encoding as ItemDesignerBase;
			// The check box is offered only when the encoding's property descriptors include
			// ShowValuesName, matched ignoring case; otherwise _showValueName stays null.
			if (fieldsDesigner != null && fieldsDesigner.GetProperties().Find(_showValuesNamePropertyName, true) != null)
				{
					_showValueName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ShowValuesNameCheckLabel, _encoding, _showValuesNamePropertyName);
					// Toggling the check box reaches listeners as ItemChanged through the change
					// handler.
					_showValueName.ValueChanged += (a,b) => OnSelectedFieldChanged();
				}
			var plotActionHeading = new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.DvChartSmartPanel.PlotActionPageHeading };
			var plotActionEditor = new ActionEditor(ServiceProvider, new DesignAction(Chart, _encoding.Component.Action), false);
			using (new SuspendLayoutTransaction(this, true))
			{
				// Clearing and re-adding in display order keeps the list group first with the
				// editors after it.
				this.Controls.Clear();
				this.Controls.Add(_fieldsControlGroup);
				this.Controls.Add(_fieldValue);
				this.Controls.Add(_aggregateGroupLabel);
				this.Controls.Add(_aggregate);
				this.Controls.Add(_showValueName);
				this.Controls.Add(plotActionHeading);
				this.Controls.Add(plotActionEditor);
			}

			_valueEditorInitialized = true;
		}

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartPlotEncodingPageContext;
			}
		}

		private void OnSelectedFieldIndexChanged(object sender, EventArgs e)
		{
			OnSelectedFieldChanged();
		}

		private void OnSelectedFieldChanged()
		{
			if (SelectedField != null && !_valueEditorInitialized)
			{
				InitializeValueEditor();
			}
			else if (SelectedField == null)
			{
				if (_valueEditorInitialized)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						this.Controls.Clear();
						this.Controls.Add(_fieldsControlGroup);
					}
					_valueEditorInitialized = false;
				}
			}
			else if (SelectedField != null && _valueEditorInitialized)
				_fieldValue.ComponentProperty = ComponentProperty.Create(SelectedField, _expressionPropertyName);
			// Raised whichever branch ran, so listeners see every add, delete and selection
			// change.
			OnItemChanged();
		}

		private void OnItemChanged()
		{
			if (ItemChanged != null)
				ItemChanged(this, EventArgs.Empty);
		}

		public ExpressionDesigner SelectedField
		{
			get
			{
				int selectedIndex = _fields.SelectedIndex;
				// A missing selection falls back to the first value. An index at or beyond Count
				// is out of range for the indexer below.
				if (_encoding.Values == null || _encoding.Values.Count == 0 || selectedIndex >= _encoding.Values.Count)
				{
					return null;
				}
				else if (selectedIndex == -1 && _encoding.Values.Count > 0)
				{
					return _encoding.Values[0];
				}

				return _encoding.Values[selectedIndex];
			}
		}

		public void AddItem()
		{
			if (!CanAdd())
				return;

			_fields.BeginUpdate();
			try
			{
				_encoding.Values.AddWithNotify();
				// Selects the appended value, which is last in the list, before the editors are
				// built or rebound for it.
				_fields.SelectedIndex = _fields.Items.Count - 1;
				OnSelectedFieldChanged();
			}
			finally
			{
				_fields.EndUpdate();
			}
		}

		public void Delete()
		{
			if (!CanDelete)
				return;

			int selectedIndex = _fields.SelectedIndex;

			_fields.BeginUpdate();
			try
			{
				var item = _encoding.Values[selectedIndex];
				_encoding.Values.RemoveWithNotify(item);
				// Deleting index 1 of two values leaves one, so index 0 is selected; deleting the
				// only value selects -1, and the handler then removes the editors.
				if (_fields.Items.Count > 0 && selectedIndex >= _fields.Items.Count)
					_fields.SelectedIndex = _fields.Items.Count - 1;
				else
					_fields.SelectedIndex = _fields.Items.Count == 0 ? -1 : selectedIndex;

				OnSelectedFieldChanged();
			}
			finally
			{
				_fields.EndUpdate();
			}
		}

		/// <summary>
		/// Only an empty list accepts a value. Shape is allowed for Line, Scatter, RadarLine and
		/// RadarScatter plots; Color for every type except Candlestick, HighLowClose and
		/// HighLowOpenClose; Size for Line, Bubble, RadarLine and RadarBubble; any other encoding
		/// type cannot add.
		/// </summary>
		public bool CanAdd()
		{
			if (_fields.Items.Count > 0)
				return false;

			switch (_encodingType)
			{
				case EncodingType.Shape:
					{
						if (ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.Line ||
							ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.Scatter ||
							ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.RadarLine ||
							ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.RadarScatter)
						{
							return true;
						}
						return false;
					}
				case EncodingType.Color:
					{
						if (ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.Candlestick ||
							ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.HighLowClose ||
							ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.HighLowOpenClose)
						{
							return false;
						}
						return true;
					}
				case EncodingType.Size:
					if (ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.Line ||
						ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.Bubble ||
						ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.RadarLine ||
						ChartDesigner.SelectedPlot.Component.PlotChartType == ActiveReports.PageReportModel.DV.PlotChartType.RadarBubble)
						return true;
					else return false;
			}
			return false;
		}

		public bool CanDelete
		{
			// Delete relies on this, since a negative index would fail in the Values indexer.
			get { return _fields.SelectedIndex >= 0; }
		}

		public ICollection GetEntries()
		{
			// Returns the live value collection, the same one bound as the list's DataSource.
			return _encoding.Values;
		}

		public event EventHandler ItemChanged;

		protected override void Dispose(bool disposing)
		{
			// Detaches the list's selection handler before the base class disposes the page.
			_fields.SelectedIndexChanged -= OnSelectedFieldIndexChanged;
			base.Dispose(disposing);
		}
	}
}
