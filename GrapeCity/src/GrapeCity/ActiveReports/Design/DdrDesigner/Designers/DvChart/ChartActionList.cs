/*
 * Supplies the smart-panel items and command handlers for a chart's report designer, delegating
 * every edit to the DvChartDesigner passed to the constructor. GetSortedActionItems builds the
 * panel list from two headers, the designer's shadow properties and its general actions. The
 * UICommand-tagged handlers add or remove plot encodings, switch the chart template, or open a
 * chosen smart-panel page. Each command has a paired status method that decides visibility and
 * enablement from the designer's current plot, selected item and selected glyph type. Removal
 * always goes through RemovePlotEncodingsSelectedItem, so the selected glyph type decides which
 * designer remove method runs.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
    using LegendType = GrapeCity.DataVisualization.Options.LegendType;
    using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
    /// <summary>
    /// Holds the designer and its chart; both are captured once in the constructor and never
    /// reassigned, so every command acts on the chart the list was created for.
    /// </summary>
    internal class ChartActionList : DesignerActionList
    {
        /// <summary>
        /// The chart model taken from the designer's ReportItem; the constructor guarantees it is
        /// non-null.
        /// </summary>
        private readonly Chart _chart;
        /// <summary>
        /// Target of all add, remove, template and panel operations, and the source of selection
        /// state that the status methods read.
        /// </summary>
        private readonly DvChartDesigner _designer;
        /// <summary>
        /// The base list is bound to the designer's component, which the panel handlers later use
        /// to check for a site before showing UI.
        /// </summary>
        public ChartActionList(DvChartDesigner a) : base(a.Component)
        {
            _designer = a;
            _chart = a.ReportItem;
            // A designer without a chart report item is rejected here, so later code can use
            // _chart and _designer.ReportItem without null checks.
            if (_chart == null)
            {
                throw new ArgumentException("designer");
            }
        }
        /// <summary>
        /// Order matters: the two headers go in first, then property items, then the designer's
        /// general actions, and InferCommandItems runs last on the filled collection.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            var a = new DesignerActionItemCollection();
            a.Add(new DesignerActionHeaderItem("Appearance"));
            a.Add(new DesignerActionHeaderItem("Data"));
            // Only shadow properties that ReportComponentDesigner.IsDesignerProperty accepts for
            // the Chart type become panel items.
            foreach (PropertyDescriptor c in _designer.ShadowProperties.PropertyDescriptors)
            {
                if (ReportComponentDesigner.IsDesignerProperty(c, typeof(Chart)))
                {
                    // A property declared on DvChartDesigner is edited against the designer
                    // itself; any other property is edited against the chart report item.
                    a.Add(new DesignerActionPropertyItem(c, c.ComponentType == typeof(DvChartDesigner) ? _designer : _designer.ReportItem));
                }
            }
            foreach (var b in _designer.GetGeneralActionList(this))
            {
                a.Add(b);
            }
            // Receives this list together with the collection built so far, so it sees every
            // header, property and general item added above.
            InferCommandItems(this, a);
            return a;
        }
        /// <summary>
        /// Maps each chart-type command ID to the template that OnChartType applies. Its keys must
        /// match the IDs in OnChartType's UICommand attributes; an attribute ID missing from this
        /// map makes that command return an execution error.
        /// </summary>
        private static readonly Dictionary<int, DvChartTemplateType> TypeCommandMap = new Dictionary<int, DvChartTemplateType>()
        {
            { 4195, DvChartTemplateType.Column },
            { 4196, DvChartTemplateType.ColumnStacked },
            { 4197, DvChartTemplateType.ColumnPercent },
            { 4198, DvChartTemplateType.Bar},
            { 4199, DvChartTemplateType.BarStacked},
            { 4200, DvChartTemplateType.BarPercent},
            { 4201, DvChartTemplateType.Line},
            { 4208, DvChartTemplateType.LineSmooth},
            { 4209, DvChartTemplateType.Area},
            { 4210, DvChartTemplateType.AreaStacked},
            { 4211, DvChartTemplateType.AreaPercent},
            { 4212, DvChartTemplateType.PieStacked},
            { 4213, DvChartTemplateType.DoughnutStacked},
            { 4214, DvChartTemplateType.Pyramid},
            { 4215, DvChartTemplateType.Funnel},
            { 4216, DvChartTemplateType.Bubble},
            { 4217, DvChartTemplateType.Scatter},
            { 4224, DvChartTemplateType.Gantt},
            { 4225, DvChartTemplateType.Candlestick},
            { 4226, DvChartTemplateType.HighLowClose},
            { 4227, DvChartTemplateType.HighLowOpenClose},
            { 4228, DvChartTemplateType.Spiral},
            { 4229, DvChartTemplateType.SpiralStacked},
            { 4230, DvChartTemplateType.SpiralPercent},
            { 4231, DvChartTemplateType.Polar},
            { 4232, DvChartTemplateType.PolarStacked},
            { 4233, DvChartTemplateType.PolarPercent},
            { 4240, DvChartTemplateType.RadarArea},
            { 4241, DvChartTemplateType.RadarBubble },
            { 4242, DvChartTemplateType.RadarScatter},
            { 4243, DvChartTemplateType.RadarLine},
            { 4247, DvChartTemplateType.RangeArea},
            { 4248, DvChartTemplateType.RangeBar },
            { 4249, DvChartTemplateType.RangeColumn },
            { 4356, DvChartTemplateType.Gauge }
        };
        /// <summary>
        /// Removes the selected item from the selected plot, choosing the remove method by the
        /// adorner's selected glyph type and then checking that the selected item is the matching
        /// designer kind. On a mismatch nothing is removed and an execution error naming the kind
        /// is returned. Glyph types not listed fall through to NoError without any change. For
        /// example, glyph Shape with an ExpressionDesigner selected calls RemoveShapeValueFromPlot,
        /// while glyph Shape with a PointerDesigner selected returns the shape error.
        /// </summary>
        private CommandStatus RemovePlotEncodingsSelectedItem()
        {
            switch (_designer.DataAdorner.SelectedEncodingPlotType)
            {
                case PlotGlyphType.Details:
                    if (_designer.SelectedItem is DetailEncodingDesigner detailEncodingDesigner)
                    {
                        _designer.RemoveDetailFromPlot(detailEncodingDesigner);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the details");
                    }
                    break;
                // Color, Shape, Size and Category all accept an ExpressionDesigner, so the item
                // type alone cannot tell them apart; the glyph type picks which remove method is
                // called.
                case PlotGlyphType.Color:
                    if (_designer.SelectedItem is ExpressionDesigner expressionDesignerColor)
                    {
                        _designer.RemoveColorValueFromPlot(expressionDesignerColor);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the color value");
                    }
                    break;
                case PlotGlyphType.Shape:
                    if (_designer.SelectedItem is ExpressionDesigner expressionDesignerShape)
                    {
                        _designer.RemoveShapeValueFromPlot(expressionDesignerShape);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the shape value");
                    }
                    break;
                case PlotGlyphType.Size:
                    if (_designer.SelectedItem is ExpressionDesigner expressionDesignerSize)
                    {
                        _designer.RemoveSizeValueFromPlot(expressionDesignerSize);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the size value");
                    }
                    break;
                case PlotGlyphType.Text:
                    if (_designer.SelectedItem is TextAggregateEncodingDesigner expressionDesignerText)
                    {
                        _designer.RemoveTextValueFromPlot(expressionDesignerText);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the text value");
                    }
                    break;
                case PlotGlyphType.Values:
                    if (_designer.SelectedItem is ValueAggregateEncodingDesigner encodingDesignerValues)
                    {
                        _designer.RemoveValueFromPlot(encodingDesignerValues);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the value");
                    }
                    break;
                case PlotGlyphType.Category:
                    if (_designer.SelectedItem is ExpressionDesigner expressionDesignerCategory)
                    {
                        _designer.RemoveCategoryValueFromPlot(expressionDesignerCategory);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the category value");
                    }
                    break;
                case PlotGlyphType.Pointer:
                    if (_designer.SelectedItem is PointerDesigner pointerDesigner)
                    {
                        _designer.RemovePointerValueFromPlot(pointerDesigner);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the pointer value");
                    }
                    break;
                case PlotGlyphType.CustomLabel:
                    if (_designer.SelectedItem is CustomLabelDesigner customLabelDesigner)
                    {
                        _designer.RemoveCustomLabelValueFromPlot(customLabelDesigner);
                    }
                    else
                    {
                        return CommandStatus.CreateExecutionError("Failed to delete the label value");
                    }
                    break;
                default:
                    break;
            }
            return CommandStatus.NoError;
        }
        /// <summary>
        /// Precondition for every add handler, which reads SelectedPlot without a null check; the
        /// add command IDs are enabled only when this is true.
        /// </summary>
        private bool CanAddPlotEncodingsItem() => _designer.SelectedPlot != null;
        /// <summary>
        /// Pairs each glyph type with the same designer kind that RemovePlotEncodingsSelectedItem
        /// requires, so a delete command is enabled exactly when removal would succeed. Any glyph
        /// type not listed throws ArgumentOutOfRangeException, unlike the remover, which returns
        /// NoError for such types.
        /// </summary>
        private bool CanRemovePlotEncodingsItem() => _designer.DataAdorner.SelectedEncodingPlotType switch
        {
            PlotGlyphType.Details => _designer.SelectedItem is DetailEncodingDesigner,
            PlotGlyphType.Values => _designer.SelectedItem is ValueAggregateEncodingDesigner,
            PlotGlyphType.Color or PlotGlyphType.Shape or PlotGlyphType.Size or PlotGlyphType.Category => _designer.SelectedItem is ExpressionDesigner,
            PlotGlyphType.Text => _designer.SelectedItem is TextAggregateEncodingDesigner,
            PlotGlyphType.Pointer => _designer.SelectedItem is PointerDesigner,
            PlotGlyphType.CustomLabel => _designer.SelectedItem is CustomLabelDesigner,
            _ => throw new ArgumentOutOfRangeException(),
        };
        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutPasteStatus")]
        private CommandStatus OnCopy(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return CommandStatus.NoError;
        }
        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutPasteStatus")]
        private CommandStatus OnCut(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return CommandStatus.NoError;
        }
        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdateCopyCutPasteStatus")]
        private CommandStatus OnPaste(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return CommandStatus.NoError;
        }
        private CommandState UpdateCopyCutPasteStatus(int commandId)
        {
            return new CommandState(true, false, false);
        }
        /// <summary>
        /// The general delete command shares the same removal path as the per-kind delete commands
        /// below.
        /// </summary>
        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteCommandStatus")]
        private CommandStatus OnDelete(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        /// <summary>
        /// Enables delete when the selected item is any one of the six removable designer kinds,
        /// without checking the selected glyph type, so a mismatched pair can still be enabled here
        /// and then fail in the remover with an execution error. Visibility follows whether the
        /// data adorners are shown.
        /// </summary>
        private CommandState UpdateDeleteCommandStatus(int commandId)
        {
            var enabled = _designer.SelectedItem is ValueAggregateEncodingDesigner
                || _designer.SelectedItem is ExpressionDesigner
                || _designer.SelectedItem is DetailEncodingDesigner
                || _designer.SelectedItem is TextAggregateEncodingDesigner
                || _designer.SelectedItem is CustomLabelDesigner
                || _designer.SelectedItem is PointerDesigner;
            return new CommandState(_designer.DataAdornersVisible, enabled, false);
        }
        /// <summary>
        /// Unlike the other add handlers, this one adds an empty expression with no aggregate and
        /// does not read SelectedPlot.
        /// </summary>
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4179, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddValue(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            if (_designer == null)
            {
                return CommandStatus.NoError;
            }
            _designer.AddValueToPlot(ExpressionInfo.EmptyString, AggregateType.None);
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4180, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteValue(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4177, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddCategory(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // The default name is built from the current count in the selected plot, so with two
            // category values already present the new one is named Category2. SelectedPlot must be
            // non-null here.
            _designer.AddCategoryValueToPlot(ExpressionInfo.FromString($"Category{_designer.SelectedPlot.Encodings.Category.Values.Count}"));
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4178, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteCategory(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4181, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddDetail(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // Detail names count the plot's Details collection directly; for example, three
            // existing details give Detail3.
            _designer.AddDetailsToPlot(ExpressionInfo.FromString($"Detail{_designer.SelectedPlot.Encodings.Details.Count}"));
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4182, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteDetail(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4183, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddColor(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // Named from the count of existing color values, e.g. none present gives Color0.
            _designer.AddColorValueToPlot(ExpressionInfo.FromString($"Color{_designer.SelectedPlot.Encodings.Color.Values.Count}"));
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4184, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteColor(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4185, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddShape(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // Named from the count of existing shape values in the selected plot's encodings.
            _designer.AddShapeValueToPlot(ExpressionInfo.FromString($"Shape{_designer.SelectedPlot.Encodings.Shape.Values.Count}"));
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4192, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteShape(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4193, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddSize(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // Named from the count of existing size values in the selected plot's encodings.
            _designer.AddSizeValueToPlot(ExpressionInfo.FromString($"Size{_designer.SelectedPlot.Encodings.Size.Values.Count}"));
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4194, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteSize(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4245, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddText(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // Named from the count of the plot's Texts collection, e.g. one existing text gives
            // Text1.
            _designer.AddTextToPlot(ExpressionInfo.FromString($"Text{_designer.SelectedPlot.Encodings.Texts.Count}"));
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4246, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteText(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4354, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddPointer(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // Pointers are counted from the plot's Config rather than its Encodings, so the name
            // reflects Config.Pointers, e.g. Pointer0 when that list is empty.
            _designer.AddPointerToPlot(ExpressionInfo.FromString($"Pointer{_designer.SelectedPlot.Config.Pointers.Count}"));
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4355, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeletePointer(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4352, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddCustomLabel(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // Custom labels are also counted from Config, and the prefix is Label rather than the
            // method's name, e.g. two existing labels give Label2.
            _designer.AddCustomLabelToPlot(ExpressionInfo.FromString($"Label{_designer.SelectedPlot.Config.CustomLabels.Count}"));
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4353, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteCustomLabel(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            return RemovePlotEncodingsSelectedItem();
        }
        /// <summary>
        /// Shared status method for every command that names it in its UICommand attribute. Every
        /// command is reported visible; only the enabled flag depends on the ID, and any ID not
        /// listed stays enabled.
        /// </summary>
        private CommandState UpdateSelectedItemCommandStatus(int commandId)
        {
            var visible = true;
            var enabled = true;
            switch (commandId)
            {
                // These are the IDs of the add handlers; each needs a selected plot because the
                // handler reads SelectedPlot or adds to it.
                case 4177:
                case 4179:
                case 4181:
                case 4183:
                case 4185:
                case 4193:
                case 4245:
                case 4352:
                case 4354:
                    enabled = CanAddPlotEncodingsItem();
                    break;
                // The property-dialog command is always enabled, whatever the selection.
                case 4244:
                    enabled = true;
                    break;
                // These are the IDs of the per-kind delete handlers; enablement mirrors the check
                // RemovePlotEncodingsSelectedItem performs.
                case 4178:
                case 4180:
                case 4182:
                case 4184:
                case 4192:
                case 4194:
                case 4246:
                case 4353:
                case 4355:
                    enabled = CanRemovePlotEncodingsItem();
                    break;
                default:
                    break;
            }
            return new CommandState(visible, enabled, false);
        }
        /// <summary>
        /// One handler serves every chart-type command; the ID that triggered it is read from the
        /// execution context rather than passed as an argument.
        /// </summary>
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4195)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4196)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4197)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4198)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4199)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4200)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4201)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4208)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4209)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4210)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4211)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4212)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4213)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4214)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4215)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4216)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4217)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4224)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4225)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4226)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4227)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4228)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4229)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4230)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4231)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4232)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4233)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4240)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4241)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4242)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4243)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4247)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4248)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4249)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4356)]
        private CommandStatus OnChartType(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            // Fails if the context is not a CommandID or if its ID has no template in
            // TypeCommandMap. For example, ID 4201 maps to Line, and that template is passed to
            // SetTemplate.
            if (!(PeekExecutionContext() is CommandID id) || !TypeCommandMap.ContainsKey(id.ID))
            {
                return CommandStatus.CreateExecutionError("Unknown error");
            }
            _designer.SetTemplate(TypeCommandMap[id.ID]);
            return CommandStatus.NoError;
        }
        /// <summary>
        /// Opens the smart panel on a page chosen by the first element of arg_in, which must be an
        /// int array with at least one element, or the cast and index below throw.
        /// </summary>
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61472)]
        private CommandStatus OnEditAction(ICollection arg_in, out ICollection arg_out)
        {
            var id = PeekExecutionContext() as CommandID;
            arg_out = null;
            if (id == null)
            {
                return CommandStatus.UnsupportedCommand;
            }
            // The attribute only routes this ID here, but the context is still checked; any other
            // ID returns NoError without doing anything.
            if (id.ID == 61472)
            {
                int itempanelpage = ((int[])arg_in)[0];
                // A value that is a defined LegendType opens the encoding action page for that
                // encoding type; any other integer opens the general action page.
                if (Enum.IsDefined(typeof(LegendType), itempanelpage))
                {
                    _designer.SmartPanelTarget = SmartPanelTargetPage.EncodingActionPage;
                    _designer.EncodingType = (LegendType)Enum.ToObject(typeof(LegendType), itempanelpage);
                }
                else
                {
                    _designer.SmartPanelTarget = SmartPanelTargetPage.ActionPage;
                }
                // The panel is only shown when the component is sited. In that case the target is
                // reset to HomePage after ShowUI, so the chosen page applies only to this showing
                // and later panel openings start from the home page. When the component is not
                // sited, the target set above stays in place.
                if (this.Component != null && this.Component.Site != null)
                {
                    // The UI service is looked up through the designer's component site, and
                    // nothing is shown if that site does not provide a DesignerActionUIService.
                    var srv = ((_designer.Component.Site).GetService(typeof(DesignerActionUIService))) as DesignerActionUIService;
                    if (srv != null)
                    {
                        srv.ShowUI(this.Component);
                    }
                    _designer.SmartPanelTarget = SmartPanelTargetPage.HomePage;
                }
            }
            return CommandStatus.NoError;
        }
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463)]
        private CommandStatus OnEditFiltersAction(ICollection arg_in, out ICollection arg_out)
        {
            var id = PeekExecutionContext() as CommandID;
            arg_out = null;
            if (id == null)
            {
                return CommandStatus.UnsupportedCommand;
            }
            if (id.ID == 61463)
            {
                _designer.SmartPanelTarget = SmartPanelTargetPage.FiltersPage;
                if (this.Component != null && this.Component.Site != null)
                {
                    var srv = (_designer.Component.Site.GetService(typeof(DesignerActionUIService))) as DesignerActionUIService;
                    if (srv != null)
                    {
                        srv.ShowUI(this.Component);
                    }
                    // As in OnEditAction, the target is reset to HomePage only on the sited path,
                    // after the panel has been shown.
                    _designer.SmartPanelTarget = SmartPanelTargetPage.HomePage;
                }
            }
            return CommandStatus.NoError;
        }
        /// <summary>
        /// Status comes from UpdateSelectedItemCommandStatus, where this ID is always enabled; the
        /// designer decides what opening the panel means for the current selection.
        /// </summary>
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4244, "UpdateSelectedItemCommandStatus")]
        private CommandStatus onOpenPropertyDialog(ICollection argIn, out ICollection argOut)
        {
            argOut = null;
            _designer.OpenSelectedComponentSmartPanel();
            return CommandStatus.NoError;
        }
    }
}
