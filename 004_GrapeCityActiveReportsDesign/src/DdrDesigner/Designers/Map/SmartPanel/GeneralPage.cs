/*
 * Builds the general smart-panel page for a tile layer. The layer name, source and provider
 * editors are always added, while the use-secure-connection and type editors are added only when
 * the designer currently exposes those properties. InitializeControls stores the designer in
 * _designer, which every helper and visibility check reads, so it must run before any of them.
 * When the provider editor's value changes, both optional editors are removed by key and added
 * again if their properties are still exposed, so the page follows the designer's current property
 * set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal static partial class TileLayerPages
    {
        public partial class GeneralPage : ItemBasePage<TileLayerDesigner>
        {
            public GeneralPage(IServiceProvider serviceProvider)
                : base(serviceProvider, "General_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, TileLayerDesigner designer)
            {
                // This must be set first: the Add methods below and the visibility properties all
                // dereference _designer.
                _designer = designer;
                AddEditor(MapSmartPanel.TileLayerGeneralLayerNameLabel, designer, designer.LayerNameProperty.Name);
                AddEditor(MapSmartPanel.TileLayerGeneralSourceLabel, designer, designer.SourceProperty.Name);
                AddProviderEditor();
                AddUseSecureConnectionEditorIfNecessary();
                AddTileSoureEditorIfNecessary();
            }

            public void AddUseSecureConnectionEditorIfNecessary()
            {
                if (IsUseSecureConnectionEditorVisible)
                {
                    var useSecureConnectionEditor = CreateEditor(MapSmartPanel.TileLayerGeneralUseSecureConnectionLabel, _designer, _designer.UseSecureConnectionProperty.Name);
                    // The name is the key that Editor_ValueChanged passes to RemoveByKey to find
                    // this editor again.
                    useSecureConnectionEditor.Name = UseSecureConnectionEditorKey;
                    Controls.Add(useSecureConnectionEditor);
                }
            }

            /// <summary>
            /// This scans the designer's property descriptors on every read rather than caching the
            /// result, so it reflects the current provider.
            /// </summary>
            public bool IsUseSecureConnectionEditorVisible => _designer.GetProperties().Cast<PropertyDescriptor>().Any(p => p.Name == _designer.UseSecureConnectionProperty.Name);

            public void AddTileSoureEditorIfNecessary()
            {
                if (IsTileSoureEditorVisible)
                {
                    var tileSoureEditor = CreateEditor(MapSmartPanel.TileLayerGeneralTypeLabel, _designer, _designer.TypeProperty.Name);
                    tileSoureEditor.Name = TileSoureEditorKey;
                    Controls.Add(tileSoureEditor);
                }
            }

            public bool IsTileSoureEditorVisible => _designer.GetProperties().Cast<PropertyDescriptor>().Any(p => p.Name == _designer.TypeProperty.Name);

            public void AddProviderEditor()
            {
                var providerEditor = CreateEditor(MapSmartPanel.TileLayerGeneralProviderLabel, _designer, _designer.ProviderProperty.Name);
                // Only the provider editor is subscribed, so changes in the other editors do not
                // rebuild the optional ones.
                providerEditor.ValueChanged += Editor_ValueChanged;
                Controls.Add(providerEditor);
            }

            private void Editor_ValueChanged(object sender, EventArgs e)
            {
                // If no editor has the key, RemoveByKey does nothing. Re-added editors are
                // appended to the end, and the secure-connection editor is handled before the type
                // editor. This keeps the order provider, secure connection, then type, as it was
                // on first build.
                Controls.RemoveByKey(UseSecureConnectionEditorKey);
                AddUseSecureConnectionEditorIfNecessary();

                Controls.RemoveByKey(TileSoureEditorKey);
                AddTileSoureEditorIfNecessary();
            }
        }
    }
}
