/*
 * Builds the smart-panel pages for editing a map viewport and its binding fields. Each page
 * derives from ItemBasePage with a designer as context and fills itself in InitializeControls. It
 * builds labeled editors bound to properties of that designer, or of its Limits and Style objects,
 * and lays them out with the Stack, Grid and Category helpers. The view page keeps a list of the
 * editors it added, so that picking another view kind removes them before the new set is added. A
 * nested collection editor lists binding field pairs as formatted text and supplies a field-name
 * editor and a value editor for a pair.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal static partial class ViewportPages
    {
        public class GeneralPage : ItemBasePage<ViewportDesigner>
        {
            public GeneralPage(IServiceProvider serviceProvider)
                : base(serviceProvider, "General_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, ViewportDesigner context)
            {
                // The projection editor is enabled only while ProjectionProperty is not read-only.
                // The check runs again on each coordinate system change and once right away, so
                // the starting state matches the model.
                var coordinateSystem = CreateEditor(MapSmartPanel.ViewportCoordinateSystemLabel, context, context.CoordinateSystem.Name);
                var projection = CreateEditor(MapSmartPanel.ViewportProjectionLabel, context, context.ProjectionProperty.Name);
                Action updateProjectionEnabled = delegate { projection.Enabled = !context.ProjectionProperty.IsReadOnly; };
                coordinateSystem.ValueChanged += delegate { updateProjectionEnabled(); };
                updateProjectionEnabled();
                // The four limit editors are bound to the Limits object, not to the viewport
                // designer itself.
                var xmin = CreateEditor(MapSmartPanel.ViewportXMinLabel, context.Limits, context.Limits.XMinProperty.Name);
                var xmax = CreateEditor(MapSmartPanel.ViewportXMaxLabel, context.Limits, context.Limits.XMaxProperty.Name);
                var ymin = CreateEditor(MapSmartPanel.ViewportYMinLabel, context.Limits, context.Limits.YMinProperty.Name);
                var ymax = CreateEditor(MapSmartPanel.ViewportYMaxLabel, context.Limits, context.Limits.YMaxProperty.Name);
                var centerX = CreateEditor(MapSmartPanel.ViewportCenterXLabel, context, context.CenterXProperty.Name);
                var centerY = CreateEditor(MapSmartPanel.ViewportCenterYLabel, context, context.CenterYProperty.Name);
                var minZoom = CreateEditor(MapSmartPanel.ViewportMinZoomLabel, context, context.MinZoomProperty.Name);
                var maxZoom = CreateEditor(MapSmartPanel.ViewportMaxZoomLabel, context, context.MaxZoomProperty.Name);
                var resolution = CreateEditor(MapSmartPanel.ViewportResolutionLabel, context, context.ResolutionProperty.Name);
                var showGridLinesBelow = CreateEditor(MapSmartPanel.ViewportShowGridLinesBelowLabel, context, context.ShowGridLinesBelowProperty.Name);
                // The Grid places each min value beside its max in four rows of two columns,
                // between the projection editor and the resolution editor.
                var panel = Stack(new Control[]
                {
                    coordinateSystem,
                    projection,
                    Grid(new Control[,]
                    {
                        { xmin, xmax },
                        { ymin, ymax },
                        { centerX, centerY },
                        { minZoom, maxZoom }
                    }, false),
                    resolution,
                    showGridLinesBelow
                });
                // AutoScroll lets the page scroll when the stacked panel is taller than the
                // visible area.
                AutoScroll = true;
                Controls.Add(panel);
            }
        }

        /// <summary>
        /// One page class serves both grid line kinds; the kind passed in only chooses the label of
        /// the hide editor.
        /// </summary>
        public class GridLinesPage : ItemBasePage<ViewportDesigner.GridLinesDesigner>
        {
            public GridLinesPage(IServiceProvider serviceProvider, GridLineTypes gridLineType)
                : base(serviceProvider, "GridLines_Panel")
            {
                _gridLineType = gridLineType;
            }

            protected override void InitializeControls(Control.ControlCollection controls, ViewportDesigner.GridLinesDesigner context)
            {
                // Meridians picks the meridian label; any other value picks the parallels label.
                string hiddenLabel = _gridLineType == GridLineTypes.Meridians ? MapSmartPanel.ViewportGridlinesHideMeridiansLabel : MapSmartPanel.ViewportGridlinesHideParallelsLabel;
                var hidden = CreateEditor(hiddenLabel, context, context.HiddenProperty.Name);
                var interval = CreateEditor(MapSmartPanel.ViewportGridlinesIntervalLabel, context, context.IntervalProperty.Name);
                // Line style, width and color edit the border style, width and color properties of
                // the grid lines' Style object.
                var lineStyle = CreateEditor(MapSmartPanel.ViewportGridlinesLineStyleLabel, context.Style, Design.Styles.BorderStyle);
                var lineWidth = CreateEditor(MapSmartPanel.ViewportGridlinesLineWidthLabel, context.Style, Design.Styles.BorderWidth);
                var lineColor = CreateEditor(MapSmartPanel.ViewportGridlinesLineColorLabel, context.Style, Design.Styles.BorderColor);
                var showLabels = CreateEditor(MapSmartPanel.ViewportGridlinesShowLabelsLabel, context, context.ShowLabelsProperty.Name);
                var labelFormat = CreateEditor(MapSmartPanel.ViewportGridlinesLabelsFormatLabel, context.Style, Design.Styles.Format);
                var labelPosition = CreateEditor(MapSmartPanel.ViewportGridlinesLabelsPositionLabel, context, context.LabelPositionProperty.Name);
                // The font editor works on the same Style object as the line and label format
                // editors.
                var fontEditor = new StyleFontEditor(ServiceProvider, context.Style);
                var panel = Stack(new Control[]
                {
                    hidden,
                    interval,
                    Category(MapSmartPanel.ViewportGridlinesLineGroup, new Control[]
                    {
                        Grid(new Control[,]
                        {
                            { lineStyle, lineWidth }
                        }, false),
                        lineColor
                    }),
                    showLabels,
                    Grid(new Control[,]
                    {
                        { labelFormat, labelPosition }
                    }, false),
                    Category(MapSmartPanel.ViewportGridlinesFontGroup, new Control[]
                    {
                        fontEditor
                    })
                });
                AutoScroll = true;
                Controls.Add(panel);
            }

            /// <summary>
            /// Set once in the constructor and read only when the controls are built.
            /// </summary>
            private GridLineTypes _gridLineType;
        }

        public class ViewPage : ItemBasePage<ViewportViewDesigner>
        {
            public ViewPage(IServiceProvider serviceProvider)
                : base(serviceProvider, "View_Panel")
            {
                // Created here because UpdateViewEditors adds to it when the first radio button is
                // checked in InitializeControls.
                _currentEditorControls = new List<Control>();
            }

            protected override void InitializeControls(Control.ControlCollection controls, ViewportViewDesigner context)
            {
                // A header and four radio buttons are added. Each button's Tag holds the
                // page-level view kind that the shared handler reads back.
                AddHeader(MapSmartPanel.ViewportViewCenterAndZoom);
                var custom = new RadioButtonEx(ServiceProvider);
                custom.Tag = ViewTypes.Custom;
                custom.Text = MapSmartPanel.ViewportViewCustom;
                Controls.Add(custom);
                var layer = new RadioButtonEx(ServiceProvider);
                layer.Tag = ViewTypes.Layer;
                layer.Text = MapSmartPanel.ViewportViewLayer;
                Controls.Add(layer);
                var element = new RadioButtonEx(ServiceProvider);
                element.Tag = ViewTypes.Element;
                element.Text = MapSmartPanel.ViewportViewElement;
                Controls.Add(element);
                var all = new RadioButtonEx(ServiceProvider);
                all.Tag = ViewTypes.All;
                all.Text = MapSmartPanel.ViewportViewDataBound;
                Controls.Add(all);
                // CheckedChanged fires both for the button being cleared and for the one being
                // checked. The early return lets only the newly checked button write the model.
                // Layer and Element both store ViewType.Element, so the model holds three values
                // for the four choices. They differ only in which editors are shown.
                EventHandler selectKindHandler = delegate (object sender, EventArgs e)
                {
                    var kind = (RadioButton)sender;
                    if (!kind.Checked) return;
                    var type = (ViewTypes)kind.Tag;
                    switch (type)
                    {
                        case ViewTypes.Custom:
                            context.ViewTypeProperty.SetValue(context, ViewType.Custom);
                            break;
                        case ViewTypes.Layer:
                        case ViewTypes.Element:
                            context.ViewTypeProperty.SetValue(context, ViewType.Element);
                            break;
                        case ViewTypes.All:
                            context.ViewTypeProperty.SetValue(context, ViewType.DataBound);
                            break;
                    }

                    // The editors are rebuilt after the value is written, so they match the chosen
                    // kind.
                    UpdateViewEditors(context, type);
                };
                // Handlers are attached before the initial selection below, so checking a button
                // also builds its editors. For example, a viewport with ViewType.Custom checks
                // custom, writes Custom back, and shows center X, center Y and zoom.
                custom.CheckedChanged += selectKindHandler;
                layer.CheckedChanged += selectKindHandler;
                element.CheckedChanged += selectKindHandler;
                all.CheckedChanged += selectKindHandler;
                // A value matched by no case leaves every button unchecked and adds no view
                // editors.
                switch (context.ViewType)
                {
                    case ViewType.Custom:
                        custom.Checked = true;
                        break;
                    case ViewType.DataBound:
                        all.Checked = true;
                        break;
                    case ViewType.Element:
                        // An Element view with at least one binding field opens as the element
                        // choice. With none, it opens as the layer choice, so the two are told
                        // apart only by whether binding fields exist.
                        if (context.BindingFields.Count > 0)
                            element.Checked = true;
                        else
                            layer.Checked = true;
                        break;
                }
            }

            /// <summary>
            /// First removes from the page every control recorded in _currentEditorControls, then
            /// adds the editors for the given kind and records them in the list.
            /// </summary>
            private void UpdateViewEditors(ViewportViewDesigner context, ViewTypes type)
            {
                foreach (var control in _currentEditorControls)
                    Controls.Remove(control);
                // Custom gets center X and Y; Element gets the layer name, a spacer and the
                // binding field list. Layer and All get no kind-specific editors.
                if (type == ViewTypes.Custom)
                {
                    _currentEditorControls.Add(AddEditor(MapSmartPanel.ViewportViewCenterXLabel, context, context.CenterXProperty.Name));
                    _currentEditorControls.Add(AddEditor(MapSmartPanel.ViewportViewCenteryLabel, context, context.CenterYProperty.Name));
                }
                else if (type == ViewTypes.Element)
                {
                    _currentEditorControls.Add(AddEditor(MapSmartPanel.ViewportViewLayerLabel, context, context.LayerNameProperty.Name));
                    // An empty label 10 pixels high separates the layer name editor from the
                    // mapping editor. It is recorded so it is removed along with the others.
                    var composer = new Label() { Height = 10 };
                    Controls.Add(composer);
                    _currentEditorControls.Add(composer);
                    // The mapping editor edits the context's BindingFields collection directly.
                    var mapping = new BindingFieldsCollectionEditor(ServiceProvider, context.BindingFields);
                    Controls.Add(mapping);
                    _currentEditorControls.Add(mapping);
                }

                // The zoom editor is added for every kind, after any kind-specific editors.
                _currentEditorControls.Add(AddEditor(MapSmartPanel.ViewportViewZoomLabel, context, context.ZoomProperty.Name));
            }

            /// <summary>
            /// These are the page-level choices behind the radio buttons; Layer and Element map to
            /// the same ViewType.
            /// </summary>
            enum ViewTypes
            {
                Custom,
                Layer,
                Element,
                All
            }
            /// <summary>
            /// Holds the controls added by UpdateViewEditors so that the next call can remove them.
            /// </summary>
            private List<Control> _currentEditorControls;
        }

        /// <summary>
        /// Displays a field and value expression
        /// </summary>
        private class BindingFieldsCollectionEditor : CollectionEditor<MapBindingFieldPair, ViewportViewDesigner.BindingFieldDesigner>
        {
            /// <summary>
            /// Initialize is called once the base constructor has run with the service provider and
            /// the collection.
            /// </summary>
            public BindingFieldsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<MapBindingFieldPair, ViewportViewDesigner.BindingFieldDesigner> designCollection) : base(serviceProvider, designCollection)
            {
                Initialize();
            }

            protected override IEnumerable<Control> CreateItemEditors()
            {
#pragma warning disable DE0006
                // A designer around a new, empty MapBindingFieldPair serves as the template whose
                // property names bind the two item editors. Warning DE0006 is suppressed only
                // around this construction.
                var definition = new ViewportViewDesigner.BindingFieldDesigner(new MapBindingFieldPair());
#pragma warning restore DE0006
                // The editors are yielded in order, field name first and then the value
                // expression, each with its label above.
                yield return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.ViewportViewFieldNameLabel, definition, definition.FieldNameProperty.Name);
                yield return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.ViewportViewValueLabel, definition, definition.BindingExpressionProperty.Name);
            }

            protected override ListViewItem ToNestedViewItem(ViewportViewDesigner.BindingFieldDesigner item)
            {
                MapBindingFieldPair comp = item.Component;
                // The list text comes from the resource template, with the field name as the first
                // argument and the binding expression as the second.
                return new ListViewItem(string.Format(MapSmartPanel.ViewportViewBindingFieldListItemTemplate, comp.FieldName, comp.BindingExpression));
            }
        }
    }
}
