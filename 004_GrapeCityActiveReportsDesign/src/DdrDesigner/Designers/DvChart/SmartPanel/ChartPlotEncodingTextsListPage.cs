/*
 * Shows the selected plot's text encodings as a list and edits the chosen one through four
 * property editors: expression, aggregate, target and template key. The editors are built only
 * once an encoding exists, rebound when the selection changes, and removed when none is left.
 * _valueEditorInitialized records which of these states the page is in. Add and delete go through
 * the collection's notifying methods, pick a new row, then run OnSelectedTextFieldChanged, which
 * raises ItemChanged. CanAdd returns false for bullet, linear gauge and radial gauge plots.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.Resources;
using GrpDVCModel = GrapeCity.ActiveReports.PageReportModel.DV;
using System.Collections;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartPlotEncodingTextsListPage
		: ChartPageBase, INonSortableCollectionWithAddEditor, INonSortableCollectionWithWithControllableAddEditor
	{
		public ChartPlotEncodingTextsListPage(DvChartDesigner designer) : base(designer, false, "PlotDataFields_Panel")
		{
			// The collection is read once, from the plot selected when the page is created, and
			// kept for the page's lifetime.
			_texts = designer.SelectedPlot.Encodings.Texts;
			InitializeComponent();
			// With no encodings there is nothing to bind, so building the editors waits until
			// OnSelectedTextFieldChanged sees one.
			if (_texts.Count > 0)
			{
				InitializeValueEditor();
			}
		}

		private void OnVisibleChanged(object sender, EventArgs e)
		{
			// If the list has emptied while the editors still exist, rerunning the selection
			// handler lets it remove them once SelectedTextEncoding becomes null.
			if (_textFields.Items.Count == 0 && _valueEditorInitialized)
			{
				OnSelectedTextFieldChanged();
			}

			if (_fieldsCollectionToolbar != null)
			{
				_fieldsCollectionToolbar.UpdateButtonState();
			}
		}

		private void InitializeValueEditor()
		{
			// All four editors bind to the same encoding. With no row selected,
			// SelectedTextEncoding supplies entry 0.
			_fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, SelectedTextEncoding, _expressionPropertyName);
			_aggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel, SelectedTextEncoding, _aggregatePropertyName);

			_target = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TextTargetPropertyLabel, SelectedTextEncoding, _targetPropertyName);
			_templateKey = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TextTemplateKeyPropertyLabel, SelectedTextEncoding, _templateKeyPropertyName);
			using (new Controls.SuspendLayoutTransaction(this, true))
			{
				_valueEditorLayout = Stack(true, _fieldValue, _aggregate, _target, _templateKey);
				_layout.Controls.Add(_valueEditorLayout);
				this.AutoScroll = true;
			}
			_valueEditorInitialized = true;
		}

		private void OnSelectedTextIndexChanged(object sender, EventArgs e)
		{
			OnSelectedTextFieldChanged();
		}

		private void OnSelectedTextFieldChanged()
		{
			// There are four cases. If there is no encoding but the editors exist, they are
			// removed. If there is an encoding and the editors exist, they are rebound. If there
			// is no encoding and no editors, nothing changes. If there is an encoding but no
			// editors, they are built.
			if(SelectedTextEncoding is null || _valueEditorInitialized)
			{
				if (SelectedTextEncoding is null && _valueEditorInitialized)
				{
					using (new Controls.SuspendLayoutTransaction(this, true))
					{
						_layout.Controls.Remove(_valueEditorLayout);
						_valueEditorLayout = null;
					}
					_valueEditorInitialized = false;
				}
				else
				{
					if (!(SelectedTextEncoding is null) && _valueEditorInitialized)
					{
						_fieldValue.ComponentProperty = ComponentProperty.Create(SelectedTextEncoding, _expressionPropertyName);
						_aggregate.ComponentProperty = ComponentProperty.Create(SelectedTextEncoding, _aggregatePropertyName);
						_target.ComponentProperty = ComponentProperty.Create(SelectedTextEncoding, _targetPropertyName);
						_templateKey.ComponentProperty = ComponentProperty.Create(SelectedTextEncoding, _templateKeyPropertyName);
					}
				}
			}
			else
			{
				InitializeValueEditor();
			}
			// ItemChanged is raised in every case, including when nothing changed.
			OnItemChanged();
		}

		public event EventHandler ItemChanged;
		private void OnItemChanged()
		{
			ItemChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns null when the plot has no text encodings. With no list selection (index -1) it
		/// falls back to the first entry, so the editors still bind to something. Indexes at or
		/// above Count return null.
		/// </summary>
		public TextAggregateEncodingDesigner SelectedTextEncoding
		{
			get
			{
				int index = _textFields.SelectedIndex;
				if (_texts == null || _texts.Count == 0 || index >= _texts.Count)
				{
					return null;
				}
				else
				{
					if (index == -1 && _texts.Count > 0)
					{
						return _texts[0];
					}
					else
					{
						return _texts[index];
					}
				}
			}
		}

		public override Guid UserContext => SmartPanelContexts.DvChartPlotTextFieldsContext;
		#region INonSortableCollectionWithAddEditor implementation
		public void AddItem()
		{
			_textFields.BeginUpdate();

			try
			{
				_texts.AddWithNotify();
				// Selecting the last row puts the new entry into the editors.
				_textFields.SelectedIndex = _textFields.Items.Count - 1;
				OnSelectedTextFieldChanged();
			}
			finally
			{
				_textFields.EndUpdate();
			}
		}

		public void Delete()
		{
			if (CanDelete == false)
				return;

			int selectedIndex = _textFields.SelectedIndex;

			_textFields.BeginUpdate();

			try
			{
				TextAggregateEncodingDesigner item = _texts[selectedIndex];
				_texts.RemoveWithNotify(item);

				// Example: with three rows, deleting index 2 leaves two rows. Since 2 >= 2, index
				// 1 is selected. Deleting index 0 keeps index 0, which now holds the former second
				// entry. Deleting the only row sets -1.
				if (_textFields.Items.Count > 0 && (selectedIndex >= _textFields.Items.Count))
				{
					_textFields.SelectedIndex = _textFields.Items.Count - 1;
				}
				else
				{
					_textFields.SelectedIndex = _textFields.Items.Count == 0 ? -1 : selectedIndex;
				}

				OnSelectedTextFieldChanged();
			}
			finally
			{
				_textFields.EndUpdate();
			}
		}

		public bool CanDelete
		{
			get
			{
				// With no selection this is false, so Delete returns early and never reads
				// _texts[-1].
				return _textFields.SelectedIndex >= 0;
			}
		}
		#endregion

		#region INonSortableCollectionWithWithControllableAddEditor implementation
		public bool CanAdd()
		{
			// Each of the three excluded chart types blocks adding. Every other plot type allows
			// it.
			return ChartDesigner.SelectedPlot.Component.PlotChartType != GrpDVCModel.PlotChartType.Bullet &&
				ChartDesigner.SelectedPlot.Component.PlotChartType != GrpDVCModel.PlotChartType.LinearGauge &&
				ChartDesigner.SelectedPlot.Component.PlotChartType != GrpDVCModel.PlotChartType.RadialGauge;
		}
		#endregion

		#region INonSortableCollectionWithAddEditor implementation
		public ICollection GetEntries()
		{
			// This returns the live collection field itself, not a snapshot.
			return _texts;
		}
		#endregion
	}
}
