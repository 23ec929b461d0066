/*
 * Builds and runs a designer panel for editing one chart series. It holds a type/subtype combo
 * box, a value-axis combo box, one typed editor per data value the chart type needs, a tooltip
 * editor and, when a static member is set, a label editor. Setting CurrentSeries or changing
 * visibility rebuilds the editors from the chart's type and subtype, then refills both combo boxes
 * from the series and the chart's value axes. Value editors write their expressions into the
 * series' first data point, creating the point and any missing data values on demand.
 * RefreshUIControls rebuilds only when the chart's type or subtype differs from the pair cached at
 * the last rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
    internal partial class ChartSeriesValuesEditControl : DesignerActionContainer
    {
        private partial class ChartTypeRecord
        {
            /// <summary>
            /// The combo box shows each record through ToString, so the displayed text is the
            /// combined caption built in GetTypeRecords.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Only these types feed GetTypeRecords, so the type combo box offers no other type even
        /// though GetSupportedSubtypes knows more.
        /// </summary>
        private static IEnumerable<ChartType> GetSupportedTypes()
        {
            return new[]
            {
                ChartType.Column,
                ChartType.Area,
                ChartType.Line,
            };
        }

        /// <summary>
        /// Any type without its own case falls to the default and gets only Plain.
        /// </summary>
        private static IEnumerable<ChartSubtype> GetSupportedSubtypes(ChartType type)
        {
            switch (type)
            {
                case ChartType.Area:
                    return new[]
                    {
                        ChartSubtype.Plain, ChartSubtype.Stacked,
                        ChartSubtype.PercentStacked,
                    };

                case ChartType.Bar:
                    return new[]
                    {
                        ChartSubtype.Plain, ChartSubtype.Stacked,
                        ChartSubtype.PercentStacked,
                    };

                case ChartType.Bubble:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                case ChartType.Column:
                    return new[]
                    {
                        ChartSubtype.Plain, ChartSubtype.Stacked,
                        ChartSubtype.PercentStacked,
                    };

                case ChartType.Doughnut:
                    return new[]
                    {
                        ChartSubtype.Plain,
                        ChartSubtype.Exploded
                    };

                case ChartType.Funnel:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                case ChartType.Gantt:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                case ChartType.Kagi:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                case ChartType.Line:
                    return new[]
                    {
                        ChartSubtype.Plain,
                        ChartSubtype.Smooth
                    };

                case ChartType.Pie:
                    return new[]
                    {
                        ChartSubtype.Plain,
                        ChartSubtype.Exploded
                    };

                case ChartType.PointAndFigure:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                case ChartType.Pyramid:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                case ChartType.Renko:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                case ChartType.Scatter:
                    return new[]
                    {
                        ChartSubtype.Plain,
                        ChartSubtype.Line,
                        ChartSubtype.SmoothLine
                    };

                case ChartType.Stock:
                    return new[]
                    {
                        ChartSubtype.HighLowClose,
                        ChartSubtype.OpenHighLowClose,
                        ChartSubtype.Candlestick
                    };

                case ChartType.ThreeLineBreak:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                case ChartType.Treemap:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };

                default:
                    return new[]
                    {
                        ChartSubtype.Plain
                    };
            }
        }

        /// <summary>
        /// Pairs each supported type with each of its subtypes, in order. Column and Area give
        /// three records each and Line gives two, so eight records in all. Each name is the type
        /// caption, a space, then the subtype caption.
        /// </summary>
        private static ChartTypeRecord[] GetTypeRecords()
        {
            return GetSupportedTypes()
                .SelectMany(x => GetSupportedSubtypes(x), (a, b) => new ChartTypeRecord
                {
                    Type = a,
                    Subtype = b,
                    Name = AdvancedChartGalleryButtonCaptionHelper.GetItemCaption(a) + ' ' + AdvancedChartGalleryButtonCaptionHelper.GetCaption(a, b)
                })
                .ToArray();
        }


        public ChartSeriesValuesEditControl(ChartDesigner chartDesigner)
            : base(chartDesigner.ReportItem.Site)
        {
            // The base constructor has already read chartDesigner.ReportItem.Site before this
            // check runs.
            if (chartDesigner == null)
            {
                throw new ArgumentNullException(nameof(chartDesigner));
            }

            this.chartDesigner = chartDesigner;

            InitializeComponent();
            // FillControls returns at once while no series is set, so this call has an effect only
            // if CurrentSeries was assigned during InitializeComponent.
            FillControls(CurrentSeries);
            this.VisibleChanged += OnVisibleChanged;
        }



        #region Handlers
        /// <summary>
        /// Each show or hide rebuilds the editors and refills the combo boxes, so edits made to the
        /// model while hidden are picked up.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            ReInitializeUIControls();
            FillControls(CurrentSeries);
        }

        /// <summary>
        /// A null selection (no matching record) changes nothing. Otherwise the series gets both
        /// the type and the subtype of the chosen pair.
        /// </summary>
        private void ComboboxTypeOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            var item = _comboboxType.SelectedItem as ChartTypeRecord;

            if (item != null)
            {
                CurrentSeries.ChartType = item.Type;
                CurrentSeries.ChartSubtype = item.Subtype;
            }
        }

        private void ComboboxValueAxisNameOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // FillControls sets the index to -1 when no axis matches, and this guard keeps that
            // state from writing to the series.
            if (_comboboxValueAxisName.SelectedIndex > -1)
            {
                CurrentSeries.ValueAxisName = (string)_comboboxValueAxisName.Items[_comboboxValueAxisName.SelectedIndex];
            }
        }
        #endregion


        /// <summary>
        /// Fills the two combo boxes from the model. It does not rebuild the value editors; callers
        /// run ReInitializeUIControls first.
        /// </summary>
        private void FillControls(DesignChartSeries currentSeries)
        {
            if (currentSeries == null)
            {
                return;
            }

            // The list is rebuilt from scratch on each call, so axes added or renamed since the
            // last fill show up.
            _comboboxValueAxisName.Items.Clear();
            _comboboxValueAxisName.SelectedItem = null;
            _comboboxValueAxisName.Text = null;
            int valueAxisNameIndex = -1;
            // Names are added in axis order. If several axes share the series' name, the last
            // match is selected.
            foreach (var valueCategoryAxis in chartDesigner.ReportItem.ChartValueAxes)
            {
                _comboboxValueAxisName.Items.Add(valueCategoryAxis.Axis.Name);
                if (valueCategoryAxis.Axis.Name == currentSeries.ValueAxisName)
                {
                    valueAxisNameIndex = _comboboxValueAxisName.Items.Count - 1;
                }
            }

            _comboboxValueAxisName.SelectedIndex = valueAxisNameIndex;

            // Finds the record for the series' own type and subtype, such as a Scatter series.
            // When no record matches, both combo boxes are disabled, so the series can't be
            // retyped or moved to another axis here.
            var item = _typeRecords.FirstOrDefault(b => currentSeries.ChartType == b.Type && currentSeries.ChartSubtype == b.Subtype);
            _comboboxType.SelectedItem = item;
            _comboboxType.Enabled = item != null;
            _comboboxValueAxisName.Enabled = item != null;
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DesignChartSeries CurrentSeries
        {
            get
            {
                return _currentSeries;
            }
            set
            {
                // Reassigning the same series skips the rebuild. Only a different reference
                // rebuilds the editors.
                if (_currentSeries == value)
                {
                    return;
                }

                _currentSeries = value;
                OnCurrentSeriesChanged();
            }
        }

        public DesignStaticMember CurrentDesignStaticMember
        {
            get
            {
                return _currentDesignStaticMember;
            }
            // Storing the member does not rebuild, so its label editor appears only at the next
            // rebuild. Set this before CurrentSeries to have it show at once.
            set
            {
                if (_currentDesignStaticMember == value)
                {
                    return;
                }

                _currentDesignStaticMember = value;
            }
        }

        /// <summary>
        /// The rebuild must come first: it creates the editors for the new series, and then
        /// FillControls selects that series' type and axis.
        /// </summary>
        private void OnCurrentSeriesChanged()
        {
            ReInitializeUIControls();
            FillControls(CurrentSeries);
        }

        /// <summary>
        /// Compares the chart's type and subtype with the pair recorded at the last rebuild. The
        /// editors are rebuilt only on a change, and the combo boxes are not refilled.
        /// </summary>
        public void RefreshUIControls()
        {
            ChartType chartType = ChartType;
            ChartSubtype chartSubtype = ChartSubtype;

            if (chartType != _prevChartType || chartSubtype != _prevChartSubtype)
            {
                ReInitializeUIControls();
            }
        }

        /// <summary>
        /// The editor's Tag holds the data value index set in ReInitializeUIControls. Senders
        /// without an int Tag are ignored.
        /// </summary>
        private void OnDataValueControlChangedHandler(object sender, EventArgs e)
        {
            TypedValueEditor editor = sender as TypedValueEditor;

            if (editor == null)
            {
                return;
            }

            if (!(editor.Tag is int))
            {
                return;
            }

            int index = (int)editor.Tag;

            SetDataValueExpression(index, editor.ValueAsExpression);
        }

        /// <summary>
        /// Replaces every TypedValueEditor with fresh ones that match the chart's current type and
        /// subtype. The fixed label and combo box controls are reused.
        /// </summary>
        private void ReInitializeUIControls()
        {
            IServiceProvider serviceProvider = chartDesigner.ReportItem.Site;

            // Layout stays suspended while many controls are removed and added, so it runs once at
            // the end.
            using (new SuspendLayoutTransaction(this, true))
            {
                // The fixed controls are taken out first, so the disposal loop below does not
                // dispose them and they can be added back last.
                Controls.Remove(_editorTooltip);
                Controls.Remove(_labelType);
                Controls.Remove(_comboboxType);
                Controls.Remove(_labelValueAxisName);
                Controls.Remove(_comboboxValueAxisName);

                // Editors are gathered into a list before disposal, because disposing a child
                // control removes it from Controls and would change the collection during
                // enumeration.
                List<TypedValueEditor> editorsForRemove = new List<TypedValueEditor>(Controls.Count);

                foreach (Control seriesValuesEditor in Controls)
                {
                    TypedValueEditor typedValueEditor = seriesValuesEditor as TypedValueEditor;

                    if (typedValueEditor != null)
                    {
                        editorsForRemove.Add(typedValueEditor);
                    }
                }

                while (editorsForRemove.Count > 0)
                {
                    IDisposable disposable = editorsForRemove[0];
                    editorsForRemove.RemoveAt(0);
                    disposable.Dispose();
                }

                // With no series, the panel is left empty, the fixed controls are not re-added,
                // and the cached type and subtype keep their old values.
                if (CurrentSeries == null)
                {
                    return;
                }

                DesignStaticMember staticMember = CurrentDesignStaticMember;

                // The static member's Label editor goes first, so it appears above the value
                // editors.
                if (staticMember != null)
                {
                    TypedValueEditor staticSeriesLabelEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ValuesSeriesLabelLabel, staticMember, "Label");
                    staticSeriesLabelEditor.ValueChanged += staticSeriesLabelEditor_ValueChanged;
                    Controls.Add(staticSeriesLabelEditor);
                }

                // Each entry becomes an editor whose Tag is its position. That position is the
                // DataValues index the editor writes to, for example Bubble Size goes to index 2.
                SeriesValueInfoCollection valueConfig = GetValueConfiguration();

                for (int i = 0; i < valueConfig.Count; i++)
                {
                    SeriesValueInfo valueInfo = valueConfig[i];

                    TypedValueEditor seriesValuesEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, valueInfo.Label, valueInfo, "Value");
                    seriesValuesEditor.Tag = i;
                    seriesValuesEditor.ValueChanged += OnDataValueControlChangedHandler;
                    Controls.Add(seriesValuesEditor);
                }

                // The current chart type and subtype are cached here, and RefreshUIControls
                // compares them to decide whether a rebuild is needed.
                _editorTooltip = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ToolTip, _currentSeries, "ToolTip");
                _prevChartType = ChartType;
                _prevChartSubtype = ChartSubtype;

                // The fixed controls are added back last, so they follow the tooltip and value
                // editors in the Controls order.
                Controls.Add(_editorTooltip);
                Controls.Add(_labelType);
                Controls.Add(_comboboxType);
                Controls.Add(_labelValueAxisName);
                Controls.Add(_comboboxValueAxisName);
            }
        }

        /// <summary>
        /// Copies the edited label onto the static member, the same member that was current when
        /// the editor was built.
        /// </summary>
        private void staticSeriesLabelEditor_ValueChanged(object sender, EventArgs e)
        {
            TypedValueEditor staticSeriesLabelEditor = (TypedValueEditor)sender;
            CurrentDesignStaticMember.SetValue("Label", staticSeriesLabelEditor.Value, true);
        }

        /// <summary>
        /// Writing creates the first data point and pads DataValues up to the index if needed, so
        /// setting index 3 on an empty series produces one point with four values.
        /// </summary>
        private void SetDataValueExpression(int index, ExpressionInfo expression)
        {
            DesignDataValue dataValue = GetDataValue(index, true);

            if (dataValue == null)
            {
                return;
            }

            dataValue.SetValue("Value", expression, true);
        }

        /// <summary>
        /// Reading never creates model objects. A missing point, a missing value or a
        /// non-expression value all give an empty expression.
        /// </summary>
        private ExpressionInfo GetDataValueExpression(int index)
        {
            DesignDataValue dataValue = GetDataValue(index, false);

            if (dataValue != null)
            {
                if (dataValue.GetValue("Value") is ExpressionInfo)
                {
                    return (ExpressionInfo)dataValue.GetValue("Value");
                }
            }

            // The fallback read expression is Integer-typed, while values created in GetDataValue
            // start Object-typed.
            return ExpressionInfo.Parse("", ExpressionResultType.Integer);
        }

        /// <summary>
        /// Looks up the value at the index in the first data point. With createIfNotExists, it
        /// appends values until the index exists.
        /// </summary>
        private DesignDataValue GetDataValue(int index, bool createIfNotExists)
        {
            DesignDataValue result = null;

            DesignDataPoint dataPoint = GetDataPoint(createIfNotExists);

            if (dataPoint != null)
            {
                if (dataPoint.DataValues.Count > index)
                {
                    result = dataPoint.DataValues[index];
                }

                // A new value starts as an empty Object-typed expression. Such values are appended
                // at the end of DataValues until the requested index exists.
                if (result == null && createIfNotExists)
                {
                    // Example: DataValues holds one item and the index is 2, so two values are
                    // appended at positions 1 and 2, and position 2 is returned.
                    while (dataPoint.DataValues.Count <= index)
                    {
                        DataValue newDataValue = new DataValue();
                        newDataValue.Value = ExpressionInfo.Parse("", ExpressionResultType.Object);

                        dataPoint.DataValues.Add(newDataValue);
                    }

                    result = dataPoint.DataValues[index];
                }
            }

            return result;
        }

        /// <summary>
        /// Only the first data point of the series is ever used. When creation is requested and the
        /// collection is empty, one new point is added.
        /// </summary>
        private DesignDataPoint GetDataPoint(bool createIfNotExists)
        {
            DesignDataPoint result = null;

            if (CurrentSeries != null)
            {
                // Returns null, even when creation is requested, if the series' DataPoints value
                // isn't a DesignDataPointCollection.
                DesignDataPointCollection valueCollection = CurrentSeries.GetValue("DataPoints") as DesignDataPointCollection;

                if (valueCollection == null)
                {
                    return null;
                }

                if (valueCollection.Count > 0)
                {
                    result = valueCollection[0];
                }

                if (result == null && createIfNotExists)
                {
                    valueCollection.Add(new DataPoint());
                    result = valueCollection[valueCollection.Count - 1];
                }
            }

            return result;
        }

        /// <summary>
        /// The labels and indices come from the chart's type and subtype, not from the series' own
        /// type. Each entry's position is the DataValues index its editor reads and writes.
        /// </summary>
        private SeriesValueInfoCollection GetValueConfiguration()
        {
            List<SeriesValueInfo> valueInfos = new List<SeriesValueInfo>();

            switch (ChartType)
            {
                case ChartType.Scatter:
                    {
                        valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.X, GetDataValueExpression(0)));
                        valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Y, GetDataValueExpression(1)));
                        break;
                    }

                case ChartType.Bubble:
                    {
                        valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.X, GetDataValueExpression(0)));
                        valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Y, GetDataValueExpression(1)));
                        valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Size, GetDataValueExpression(2)));
                        break;
                    }

                // High-low-close places High, Low and Close at indices 0 to 2. The two four-value
                // subtypes place Low, High, Open and Close at indices 0 to 3. Any other stock
                // subtype adds no entries, so no value editors are built.
                case ChartType.Stock:
                    {
                        if (ChartSubtype == ChartSubtype.HighLowClose)
                        {
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.High, GetDataValueExpression(0)));
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Low, GetDataValueExpression(1)));
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Close, GetDataValueExpression(2)));
                        }
                        else if (ChartSubtype == ChartSubtype.OpenHighLowClose)
                        {
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Low, GetDataValueExpression(0)));
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.High, GetDataValueExpression(1)));
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Open, GetDataValueExpression(2)));
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Close, GetDataValueExpression(3)));
                        }
                        else if (ChartSubtype == ChartSubtype.Candlestick)
                        {
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Low, GetDataValueExpression(0)));
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.High, GetDataValueExpression(1)));
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Open, GetDataValueExpression(2)));
                            valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Close, GetDataValueExpression(3)));
                        }

                        break;
                    }

                // Area, Doughnut and every type without its own case edit a single value at index
                // 0.
                case ChartType.Area:
                case ChartType.Doughnut:
                default:
                    {
                        valueInfos.Add(new SeriesValueInfo(CommonSmartPanel.ValueLabel, GetDataValueExpression(0)));
                        break;
                    }

                // Case order does not matter in a C# switch, so Gantt still matches here even
                // though it comes after default.
                case ChartType.Gantt:
                    {
                        valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.X, GetDataValueExpression(0)));
                        valueInfos.Add(new SeriesValueInfo(ChartDataSmartPanel.Y, GetDataValueExpression(1)));
                        break;
                    }
            }

            SeriesValueInfoCollection result = new SeriesValueInfoCollection(valueInfos.ToArray());

            return result;
        }

        /// <summary>
        /// Read through the designer's shadow properties on the chart report item, so the value is
        /// the designer's view of the chart's type and not the series' type.
        /// </summary>
        private ChartType ChartType
        {
            get
            {
                return (ChartType)chartDesigner.ShadowProperties["Type"].GetValue(chartDesigner.ReportItem);
            }
        }

        private ChartSubtype ChartSubtype
        {
            get
            {
                return (ChartSubtype)chartDesigner.ShadowProperties["Subtype"].GetValue(chartDesigner.ReportItem);
            }
        }
    }
}
