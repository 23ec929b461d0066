/*
 * Builds the View page of the viewport smart panel, which sets how the map's center and zoom are
 * chosen. Four radio buttons share one handler. That handler writes the matching view type to the
 * designer and then rebuilds the editors below the buttons. The Layer and Element choices both
 * store ViewType.Element. On load, the page tells them apart by whether any binding fields exist.
 * Editors added for one choice are tracked in a list so the next choice can remove them from the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal static partial class ViewportPages
    {
        public class ViewPage : ItemBasePage<ViewportViewDesigner>
        {
            /// <summary>
            /// Holds every control added by UpdateViewEditors; each later call removes these from
            /// the page before adding new ones.
            /// </summary>
            private readonly List<Control> _currentEditorControls = new();

            public ViewPage(IServiceProvider serviceProvider) : base(serviceProvider, "View_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection container, ViewportViewDesigner designer)
            {
                AddHeader(Resources.MapSmartPanel.ViewportViewCenterAndZoom);
                // The Tag carries the page-level view choice, which lets one shared handler tell
                // the four buttons apart.
                var customRadioButton = new RadioButtonEx(ServiceProvider) { Tag = ViewTypes.Custom, Text = Resources.MapSmartPanel.ViewportViewCustom };
                Controls.Add(customRadioButton);
                var layerRadioButton = new RadioButtonEx(ServiceProvider) { Tag = ViewTypes.Layer, Text = Resources.MapSmartPanel.ViewportViewLayer };
                Controls.Add(layerRadioButton);
                var elementRadioButton = new RadioButtonEx(ServiceProvider) { Tag = ViewTypes.Element, Text = Resources.MapSmartPanel.ViewportViewElement };
                Controls.Add(elementRadioButton);
                var allRadioButton = new RadioButtonEx(ServiceProvider) { Tag = ViewTypes.All, Text = Resources.MapSmartPanel.ViewportViewDataBound };
                Controls.Add(allRadioButton);
                EventHandler radioButtonCheckedHandler = (sender, _) =>
                {
                    var radioButton = (RadioButton) sender;
                    // When the selection moves, the button that loses its check also raises
                    // CheckedChanged, so returning here means only the newly checked button
                    // updates the designer and rebuilds the editors.
                    if (!radioButton.Checked)
                    {
                        return;
                    }

                    var rbTag = (ViewTypes)radioButton.Tag;
                    // Layer and Element both write ViewType.Element, so the stored model cannot
                    // tell them apart; only the editor set differs.
                    switch (rbTag)
                    {
                        case ViewTypes.Custom:
                            designer.ViewTypeProperty.SetValue(designer, ViewType.Custom);
                            break;
                        case ViewTypes.Layer:
                        case ViewTypes.Element:
                            designer.ViewTypeProperty.SetValue(designer, ViewType.Element);
                            break;
                        case ViewTypes.All:
                            designer.ViewTypeProperty.SetValue(designer, ViewType.DataBound);
                            break;
                    }
                    // ViewTypes.Layer gets the layer name editor and the shared zoom editor,
                    // without binding fields.
                    UpdateViewEditors(designer, rbTag);
                };
                customRadioButton.CheckedChanged += radioButtonCheckedHandler;
                layerRadioButton.CheckedChanged += radioButtonCheckedHandler;
                elementRadioButton.CheckedChanged += radioButtonCheckedHandler;
                allRadioButton.CheckedChanged += radioButtonCheckedHandler;
                // Setting Checked here fires the handler, which also builds the first editor set.
                // For example, a stored Element view with zero binding fields checks Layer and
                // shows the layer name and zoom editors. Any other stored value checks no button
                // and adds no editors.
                switch (designer.ViewType)
                {
                    case ViewType.Custom:
                        customRadioButton.Checked = true;
                        break;
                    case ViewType.DataBound:
                        allRadioButton.Checked = true;
                        break;
                    case ViewType.Element:
                        if (designer.BindingFields.Count > 0)
                            elementRadioButton.Checked = true;
                        else
                            layerRadioButton.Checked = true;
                        break;
                }
            }

            /// <summary>
            /// Removes the previous choice's controls and then appends the editors for the new
            /// choice, recording each one so the next call can remove it.
            /// </summary>
            private void UpdateViewEditors(ViewportViewDesigner designer, ViewTypes viewType)
            {
                foreach (Control c in _currentEditorControls)
                {
                    Controls.Remove(c);
                }
                if (viewType == ViewTypes.Custom)
                {
                    _currentEditorControls.Add(AddEditor(Resources.MapSmartPanel.ViewportViewCenterXLabel, designer, designer.CenterXProperty.Name));
                    _currentEditorControls.Add(AddEditor(Resources.MapSmartPanel.ViewportViewCenteryLabel, designer, designer.CenterYProperty.Name));
                }
                else if (viewType == ViewTypes.Layer)
                {
                    _currentEditorControls.Add(AddEditor(Resources.MapSmartPanel.ViewportViewLayerLabel, designer, designer.LayerNameProperty.Name));
                }
                else if (viewType == ViewTypes.Element)
                {
                    _currentEditorControls.Add(AddEditor(Resources.MapSmartPanel.ViewportViewLayerLabel, designer, designer.LayerNameProperty.Name));
                    // A 10-pixel-high empty label used only as vertical spacing above the binding
                    // fields editor.
                    var blankLabel = new Label { Height = 10 };
                    Controls.Add(blankLabel);
                    _currentEditorControls.Add(blankLabel);
                    var bindingsEditor = new BindingFieldsCollectionEditor(ServiceProvider, designer.BindingFields);
                    Controls.Add(bindingsEditor);
                    _currentEditorControls.Add(bindingsEditor);
                }
                // Every choice ends with the zoom editor, so it is rebuilt on each switch along
                // with the others.
                _currentEditorControls.Add(AddEditor(Resources.MapSmartPanel.ViewportViewZoomLabel, designer, designer.ZoomProperty.Name));
            }

            /// <summary>
            /// Page-only choices; Layer exists only here, so Layer versus Element survives a reload
            /// only through the binding field count.
            /// </summary>
            private enum ViewTypes
            {
                Custom,
                Layer,
                Element,
                All,
            }
        }
    }
}
