/*
 * Builds smart-panel pages for a map point layer: a general page for the marker template, and a
 * page for a marker rule that lists its markers. The general page edits label, placement, offsets,
 * size and marker style. It adds image editors only when the template's marker holds a
 * MapMarkerImageDesigner. It listens to IComponentChangeService between InitializeControls and
 * Dispose to rebuild those editors after the marker style changes. The markers collection editor
 * builds its editors once against stub designers, then retargets, shows or hides them for the
 * selected item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
  internal static class PointLayerPages
  {
    public class GeneralPage : ItemBasePage<MarkerTemplateDesigner>
    {
      /// <summary>
      /// Holds the template passed to InitializeControls so the change handler can reach its
      /// marker; it stays null until then.
      /// </summary>
      private MarkerTemplateDesigner _designer;
      /// <summary>
      /// Records the image controls added by UpdateLiveEditors so they can be taken off the page
      /// again on a later rebuild.
      /// </summary>
      private readonly List<Control> _editors = new List<Control>();
      public GeneralPage(IServiceProvider a)
        : base(a, "General_Panel")
      {
      }

      protected override void InitializeControls(
        Control.ControlCollection a,
        MarkerTemplateDesigner b)
      {
        this._designer = b;
        this.AddEditor(MapSmartPanel.PointLayerGeneralLabelText, (object) b, b.LabelProperty.Name);
        this.AddEditor(MapSmartPanel.PointLayerGeneralLabelPlacement, (object) b, b.LabelPlacementProperty.Name);
        this.AddTable(new TypedValueEditor[1, 2]
        {
          {
            this.CreateEditor(MapSmartPanel.PointLayerGeneralOffsetX, (object) b, b.OffsetXProperty.Name),
            this.CreateEditor(MapSmartPanel.PointLayerGeneralOffsetY, (object) b, b.OffsetYProperty.Name)
          }
        });
        this.AddEditor(MapSmartPanel.PointLayerGeneralSize, (object) b, b.SizeProperty.Name);
        this.AddEditor(MapSmartPanel.LayerMarkerTypeLabel, (object) b.Marker, b.Marker.MarkerStyleProperty.Name);
        // Runs once while the page is built, so a marker that already has an image shows its image
        // editors at once.
        this.UpdateLiveEditors(b);
        // Without a component change service the page still builds, but the image editors are not
        // refreshed after the marker style changes.
        if (!(this.ServiceProvider.GetService(typeof (IComponentChangeService)) is IComponentChangeService service))
          return;
        service.ComponentChanged += new ComponentChangedEventHandler(this.OnComponentChanged);
      }

      protected override void Dispose(bool a)
      {
        // Removing a new delegate instance works because delegates with the same target and method
        // compare equal, so this detaches the handler added in InitializeControls.
        if (this.ServiceProvider.GetService(typeof (IComponentChangeService)) is IComponentChangeService service)
          service.ComponentChanged -= new ComponentChangedEventHandler(this.OnComponentChanged);
        base.Dispose(a);
      }

      private void OnComponentChanged(object a, ComponentChangedEventArgs b)
      {
        // Only a change to the marker style member of this page's own marker triggers a rebuild;
        // edits to other components or members leave the page as it is.
        if (b.Component != (object) this._designer.Marker || !b.Member.Equals((object) this._designer.Marker.MarkerStyleProperty))
          return;
        this.UpdateLiveEditors(this._designer);
      }

      private void UpdateLiveEditors(MarkerTemplateDesigner a)
      {
        // Takes the recorded image controls off the page before deciding whether to add a fresh
        // set.
        foreach (Control control in this._editors)
          this.Controls.Remove(control);
        // If the marker's Image is not a MapMarkerImageDesigner, including when it is null, no
        // image editors are added.
        if (!(a.Marker.Image is MapMarkerImageDesigner image))
          return;
        this._editors.Add((Control) this.AddEditor(MapSmartPanel.PointLayerGeneralImageSource, (object) image, image.SourceProperty.Name));
        this._editors.Add((Control) this.AddEditor(MapSmartPanel.PointLayerGeneralImageValue, (object) image, image.ValueProperty.Name));
        this._editors.Add((Control) this.AddEditor(MapSmartPanel.PointLayerGeneralMimeType, (object) image, image.MimeTypeProperty.Name));
        // Transparent color and resize mode share one two-column row.
        this._editors.Add((Control) this.AddTable(new TypedValueEditor[1, 2]
        {
          {
            this.CreateEditor(MapSmartPanel.PointLayerGeneralTransparent, (object) image, image.TransparentColorProperty.Name),
            this.CreateEditor(MapSmartPanel.PointLayerGeneralAutofit, (object) image, image.ResizeModeProperty.Name)
          }
        }));
      }
    }
    /// <summary>
    /// Shows the data field editor, then a spacer, then a list-based editor over the rule's Markers
    /// collection.
    /// </summary>
    public class MarkerRuleGeneralPage : ItemBasePage<MarkerRuleDesigner>
    {
      public MarkerRuleGeneralPage(IServiceProvider a)
        : base(a, "General_Panel")
      {
      }

      protected override void InitializeControls(
        Control.ControlCollection controls,
        MarkerRuleDesigner designer)
      {
        this.AddEditor(MapSmartPanel.MarkerRuleDataFieldLabel, (object) designer, designer.DataValueProperty.Name);
        // An empty label 8 pixels high leaves a gap between the data field editor and the
        // collection editor.
        this.Controls.Add((Control) new LabelEx(this.ServiceProvider, null)
        {
          Height = 8,
          Text = ""
        });
        controls.Add((Control) new MarkersCollectionEditor(this.ServiceProvider, designer.Markers));
      }
    }
    /// <summary>
    /// The marker type editor and the image editors are built once, then retargeted, shown or
    /// hidden for whichever item is selected.
    /// </summary>
    private class MarkersCollectionEditor : CollectionEditor<MapMarker, MarkerDesigner>
    {
      /// <summary>
      /// Wraps a fresh MapMarker so the marker type editor has something to bind to while no item
      /// is selected.
      /// </summary>
      private MarkerDesigner _stubDesigner;
      private TypedValueEditor _markerTypeEditor;
      /// <summary>
      /// Holds the image value editor and the 2x2 grid, which are toggled together by visibility
      /// rather than added and removed.
      /// </summary>
      private readonly List<Control> _imageEditors = new List<Control>();
      public MarkersCollectionEditor(
        IServiceProvider a,
        DesignCollection<MapMarker, MarkerDesigner> b)
        : base(a, b)
      {
        this.Initialize();
      }

      /// <summary>
      /// This is an iterator, so the fields are assigned only as enumeration reaches them;
      /// OnUpdateItemEditors depends on this having been enumerated first.
      /// </summary>
      protected override IEnumerable<Control> CreateItemEditors()
      {
        this._stubDesigner = new MarkerDesigner(new MapMarker());
        this._markerTypeEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.LayerMarkerTypeLabel, (object) this._stubDesigner, this._stubDesigner.MarkerStyleProperty.Name);
        // A marker type change re-runs the update for the current item, so the image editors
        // appear or hide right away.
        this._markerTypeEditor.ValueChanged += (EventHandler) ((a, b) => this.OnUpdateItemEditors(this.SelectedItem));
        yield return (Control) this._markerTypeEditor;
        // The image editors bind to a throwaway image designer until an item is selected.
        MapMarkerImageDesigner imageDesigner = new MapMarkerImageDesigner(new MapMarkerImage());
        TypedValueEditor valueEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralImageValue, (object) imageDesigner, imageDesigner.ValueProperty.Name);
        TypedValueEditor sourceEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralImageSource, (object) imageDesigner, imageDesigner.SourceProperty.Name);
        TypedValueEditor mimeTypeEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralMimeType, (object) imageDesigner, imageDesigner.MimeTypeProperty.Name);
        TypedValueEditor transparentEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralTransparent, (object) imageDesigner, imageDesigner.TransparentColorProperty.Name);
        TypedValueEditor autofitEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, MapSmartPanel.PointLayerGeneralAutofit, (object) imageDesigner, imageDesigner.ResizeModeProperty.Name);
        this._imageEditors.Add((Control) valueEditor);
        // Grid rows: source with MIME type, then transparent color with resize mode.
        this._imageEditors.Add((Control) TableLayoutContainer.Create(this.ServiceProvider, new TypedValueEditor[2, 2]
        {
          { sourceEditor, mimeTypeEditor },
          { transparentEditor, autofitEditor }
        }));
        foreach (Control control in this._imageEditors)
          yield return control;
      }

      protected override void OnUpdateItemEditors(MarkerDesigner designer)
      {
        // With no selection, the marker type editor is pointed back at the stub under its current
        // property name, and every image editor is hidden.
        if (designer == null)
        {
          this._markerTypeEditor.ComponentProperty = ComponentProperty.Create((object) this._stubDesigner, this._markerTypeEditor.ComponentProperty.Property.Name);
          foreach (Control imageEditor in this._imageEditors)
            imageEditor.Visible = false;
        }
        else
          this.UpdateLiveEditors(designer);
      }

      private void UpdateLiveEditors(MarkerDesigner a)
      {
        // Image editors are visible only when the marker has an Image. The base update then runs
        // for SelectedItem rather than for the argument.
        bool flag = a.Image != null;
        foreach (Control imageEditor in this._imageEditors)
          imageEditor.Visible = flag;
        base.OnUpdateItemEditors(this.SelectedItem);
      }

      /// <summary>
      /// Each list entry shows the marker's MapMarkerStyle as text.
      /// </summary>
      protected override ListViewItem ToNestedViewItem(MarkerDesigner a) => new ListViewItem(a.Component.MapMarkerStyle.ToString());
    }
  }
}
