/*
 * Builds the General smart-panel page for a map tile layer: name, source and provider editors,
 * followed by secure-connection and type editors. Those last two appear only when the layer
 * designer exposes the matching property. When the provider value changes, both optional editors
 * are removed by control name and checked again, so the page follows whatever properties the
 * designer exposes after the change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Map;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.Extensions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class TileLayerPages
	{
		public class GeneralPage : ItemBasePage<TileLayerDesigner>
		{
			/// <summary>
			/// Set by InitializeControls; the public Add and Is members read it and throw on a null
			/// designer if called first.
			/// </summary>
			private TileLayerDesigner _designer;

			#region Keys
			/// <summary>
			/// Control names that RemoveByKey uses to find the optional editors again.
			/// </summary>
			private const string TileSoureEditorKey = "TileSoureEditorKey";
			private const string UseSecureConnectionEditorKey = "UseSecureConnectionEditorKey";
			#endregion

			public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TileLayerDesigner designer)
			{
				_designer = designer;
				AddEditor(SmartPanels.Map.TileLayerGeneralLayerNameLabel, designer, designer.LayerNameProperty.Name);
				AddEditor(SmartPanels.Map.TileLayerGeneralSourceLabel, designer, designer.SourceProperty.Name);
				AddProviderEditor();
				AddUseSecureConnectionEditorIfNecessary();
				AddTileSoureEditorIfNecessary();
			}

			/// <summary>
			/// Adds the secure connection editor to the General page when the layer exposes that property.
			/// </summary>
			public void AddUseSecureConnectionEditorIfNecessary()
			{
				if (IsUseSecureConnectionEditorVisible)
				{
					var editor = CreateEditor(SmartPanels.Map.TileLayerGeneralUseSecureConnectionLabel, _designer, _designer.UseSecureConnectionProperty.Name);
					editor.Name = UseSecureConnectionEditorKey;
					Controls.Add(editor);
				}
			}

			/// <summary>
			/// Searches the designer's property descriptors by name instead of reading the value,
			/// so a missing descriptor means the editor is left out.
			/// </summary>
			public bool IsUseSecureConnectionEditorVisible => _designer.GetProperties().Cast<PropertyDescriptor>().Any(p => p.Name == _designer.UseSecureConnectionProperty.Name);

			public void AddTileSoureEditorIfNecessary()
			{
				if (IsTileSoureEditorVisible)
				{
					var editor = CreateEditor(SmartPanels.Map.TileLayerGeneralTypeLabel, _designer, _designer.TypeProperty.Name);
					editor.Name = TileSoureEditorKey;
					Controls.Add(editor);
				}
			}

			public bool IsTileSoureEditorVisible => _designer.GetProperties().Cast<PropertyDescriptor>().Any(p => p.Name == _designer.TypeProperty.Name);

			public void AddProviderEditor()
			{
				var editor = CreateEditor(SmartPanels.Map.TileLayerGeneralProviderLabel, _designer, _designer.ProviderProperty.Name);
				editor.ValueChanged += editor_ValueChanged;
				Controls.Add(editor);
			}

			/// <summary>
			/// Removes and re-adds the editors in the same order as InitializeControls, keeping
			/// secure connection above type. RemoveByKey does nothing when the key is absent, so an
			/// editor that was hidden before needs no special case.
			/// </summary>
			private void editor_ValueChanged(object sender, EventArgs e)
			{
				Controls.RemoveByKey(UseSecureConnectionEditorKey);
				AddUseSecureConnectionEditorIfNecessary();
				Controls.RemoveByKey(TileSoureEditorKey);
				AddTileSoureEditorIfNecessary();
			}
		}
	}
}
