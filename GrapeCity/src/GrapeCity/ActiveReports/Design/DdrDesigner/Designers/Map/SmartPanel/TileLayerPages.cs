/*
 * Builds the general smart-panel page for a map tile layer. The layer name, source and provider
 * editors are always added. The secure-connection and tile type editors are added only while the
 * designer's GetProperties result includes those properties. When the provider value changes, both
 * optional editors are removed by control name and added again if still exposed. They therefore
 * follow whatever property set the designer reports for the new provider.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
  internal static class TileLayerPages
  {
    public class GeneralPage : ItemBasePage<TileLayerDesigner>
    {
      /// <summary>
      /// Set at the start of InitializeControls; every helper below reads it, so they must not run
      /// before that.
      /// </summary>
      private TileLayerDesigner _designer;
      /// <summary>
      /// These names are given to the optional editors so RemoveByKey can find them; the literals
      /// and nameof used below must produce these same strings.
      /// </summary>
      private const string TileSoureEditorKey = "TileSoureEditorKey";
      private const string UseSecureConnectionEditorKey = "UseSecureConnectionEditorKey";

      public GeneralPage(IServiceProvider a)
        : base(a, "General_Panel")
      {
      }

      protected override void InitializeControls(
        Control.ControlCollection a,
        TileLayerDesigner b)
      {
        this._designer = b;
        this.AddEditor(MapSmartPanel.TileLayerGeneralLayerNameLabel, (object) b, b.LayerNameProperty.Name);
        this.AddEditor(MapSmartPanel.TileLayerGeneralSourceLabel, (object) b, b.SourceProperty.Name);
        this.AddProviderEditor();
        this.AddUseSecureConnectionEditorIfNecessary();
        // The secure-connection editor is added before the tile type editor, and the provider
        // handler keeps that order when it re-adds them.
        this.AddTileSoureEditorIfNecessary();
      }

      public void AddUseSecureConnectionEditorIfNecessary()
      {
        if (!this.IsUseSecureConnectionEditorVisible)
          return;
        TypedValueEditor control = this.CreateEditor(MapSmartPanel.TileLayerGeneralUseSecureConnectionLabel, (object) this._designer, this._designer.UseSecureConnectionProperty.Name);
        control.Name = "UseSecureConnectionEditorKey";
        this.Controls.Add((Control) control);
      }

      /// <summary>
      /// Rechecked on every call, because the answer depends on what GetProperties returns at that
      /// moment.
      /// </summary>
      public bool IsUseSecureConnectionEditorVisible => this._designer.GetProperties().Cast<System.ComponentModel.PropertyDescriptor>().Any<System.ComponentModel.PropertyDescriptor>((Func<System.ComponentModel.PropertyDescriptor, bool>) (a => a.Name == this._designer.UseSecureConnectionProperty.Name));

      public void AddTileSoureEditorIfNecessary()
      {
        if (!this.IsTileSoureEditorVisible)
          return;
        TypedValueEditor control = this.CreateEditor(MapSmartPanel.TileLayerGeneralTypeLabel, (object) this._designer, this._designer.TypeProperty.Name);
        // Here nameof yields the constant's name, which is spelled the same as its value.
        control.Name = nameof (TileSoureEditorKey);
        this.Controls.Add((Control) control);
      }

      public bool IsTileSoureEditorVisible => this._designer.GetProperties().Cast<System.ComponentModel.PropertyDescriptor>().Any<System.ComponentModel.PropertyDescriptor>((Func<System.ComponentModel.PropertyDescriptor, bool>) (a => a.Name == this._designer.TypeProperty.Name));

      public void AddProviderEditor()
      {
        TypedValueEditor control = this.CreateEditor(MapSmartPanel.TileLayerGeneralProviderLabel, (object) this._designer, this._designer.ProviderProperty.Name);
        // Only provider changes rebuild the optional editors; changes to other editors do not.
        control.ValueChanged += new EventHandler(this.editor_ValueChanged);
        this.Controls.Add((Control) control);
      }

      private void editor_ValueChanged(object a, EventArgs b)
      {
        // RemoveByKey does nothing when no control has that name, so this is harmless when the
        // editor was never added. Re-added editors go to the end of Controls.
        this.Controls.RemoveByKey("UseSecureConnectionEditorKey");
        this.AddUseSecureConnectionEditorIfNecessary();
        this.Controls.RemoveByKey("TileSoureEditorKey");
        this.AddTileSoureEditorIfNecessary();
      }
    }
  }
}
