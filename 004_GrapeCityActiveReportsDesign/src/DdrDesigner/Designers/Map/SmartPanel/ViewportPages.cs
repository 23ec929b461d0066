/*
 * Builds the smart-panel pages for a map viewport: a general page for coordinate system,
 * projection, limits, center, zoom and resolution; a grid-lines page used for either meridians or
 * parallels; and a view page whose editors change with the chosen view mode. Each page overrides
 * InitializeControls to create editors bound by property name to a designer or one of its
 * sub-objects, then stacks them into a scrolling layout. The view page keeps a list of the
 * controls it added for the current mode and removes them from the page when the mode changes.
 * Binding fields are edited through a nested collection editor that shows each field/expression
 * pair as one list item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.SL;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	static class ViewportPages
	{
		/// <summary>
		/// Chooses the label for the grid-lines page's hide option; GridLinesPage only tests for
		/// Meridians, so any other value gets the parallels label.
		/// </summary>
		public enum GridLineTypes
		{
			Meridians,
			Paralells
		}
		public class GeneralPage : ItemBasePage<ViewportDesigner>
		{
			public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
			{
			}

			/// <summary>
			/// The coordinate-system handler is attached before the first
			/// UpdateProjectionEditorState call, so the projection editor's state is set once at
			/// startup and again after every coordinate-system edit.
			/// </summary>
			protected override void InitializeControls(Control.ControlCollection controls, ViewportDesigner designer)
			{
				TypedValueEditor coordinateSystemEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportCoordinateSystemLabel, designer, designer.CoordinateSystem.Name);
				TypedValueEditor projectionEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportProjectionLabel, designer, designer.ProjectionProperty.Name);
				coordinateSystemEditor.ValueChanged += (sender, args) =>
				{
					UpdateProjectionEditorState();
				};
				UpdateProjectionEditorState();

				// The four limit editors bind to designer.Limits rather than to the designer
				// itself, so their property names are resolved on that sub-object.
				TypedValueEditor xMinEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportXMinLabel, designer.Limits, designer.Limits.XMinProperty.Name);
				TypedValueEditor xMaxEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportXMaxLabel, designer.Limits, designer.Limits.XMaxProperty.Name);
				TypedValueEditor yMinEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportYMinLabel, designer.Limits, designer.Limits.YMinProperty.Name);
				TypedValueEditor yMaxEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportYMaxLabel, designer.Limits, designer.Limits.YMaxProperty.Name);

				TypedValueEditor centerXEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportCenterXLabel, designer, designer.CenterXProperty.Name);
				TypedValueEditor centerYEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportCenterYLabel, designer, designer.CenterYProperty.Name);
				TypedValueEditor minZoomEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportMinZoomLabel, designer, designer.MinZoomProperty.Name);
				TypedValueEditor maxZoomEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportMaxZoomLabel, designer, designer.MaxZoomProperty.Name);
				TypedValueEditor resolutionEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportResolutionLabel, designer, designer.ResolutionProperty.Name);
				TypedValueEditor showGridLinesBelowEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportShowGridLinesBelowLabel, designer, designer.ShowGridLinesBelowProperty.Name);

				// The grid puts each min/max or X/Y pair side by side in one row, four rows in
				// all, between the projection editor and the resolution editor.
				var stack = Stack(
					coordinateSystemEditor,
					projectionEditor,
					Grid(
						new Control[,]
						{
							{ xMinEditor, xMaxEditor },
							{ yMinEditor, yMaxEditor },
							{ centerXEditor, centerYEditor },
							{ minZoomEditor, maxZoomEditor }
						}, false),
					resolutionEditor,
					showGridLinesBelowEditor);
				// Lets the page scroll when the stacked editors are taller than the panel.
				AutoScroll = true;
				Controls.Add(stack);

				// Reads IsReadOnly on every call rather than caching it, so the enabled state
				// follows whatever the designer reports after the latest coordinate-system change.
				void UpdateProjectionEditorState()
				{
					projectionEditor.Enabled = !designer.ProjectionProperty.IsReadOnly;
				}
			}
		}

		/// <summary>
		/// One page class serves both meridians and parallels; the constructor argument only
		/// changes the label of the hide editor.
		/// </summary>
		public class GridLinesPage : ItemBasePage<ViewportDesigner.GridLinesDesigner>
		{
			private readonly GridLineTypes _gridLineType;
			public GridLinesPage(IServiceProvider serviceProvider, GridLineTypes gridLineType) : base(serviceProvider, "GridLines_Panel")
			{
				_gridLineType = gridLineType;
			}

			protected override void InitializeControls(Control.ControlCollection controls, ViewportDesigner.GridLinesDesigner designer)
			{
				string hiddenLabel = (_gridLineType == GridLineTypes.Meridians
					? GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesHideMeridiansLabel
					: GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesHideParallelsLabel);
				TypedValueEditor hiddenEditor = CreateEditor(hiddenLabel, designer, designer.HiddenProperty.Name);
				TypedValueEditor intervalEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesIntervalLabel, designer, designer.IntervalProperty.Name);
				// Line style, width and color are edited as the border entries of designer.Style,
				// and the label format is its Format entry; the other editors bind to the
				// designer's own properties.
				TypedValueEditor lineStyleEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesLineStyleLabel, designer.Style, Styles.BorderStyle);
				TypedValueEditor lineWidthEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesLineWidthLabel, designer.Style, Styles.BorderWidth);
				TypedValueEditor lineColorEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesLineColorLabel, designer.Style, Styles.BorderColor);
				TypedValueEditor showLabelsEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesShowLabelsLabel, designer, designer.ShowLabelsProperty.Name);
				TypedValueEditor labelsFormatEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesLabelsFormatLabel, designer.Style, Styles.Format);
				TypedValueEditor labelPositionEditor = CreateEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesLabelsPositionLabel, designer, designer.LabelPositionProperty.Name);
				// Built directly rather than through CreateEditor because it edits the whole font
				// group of designer.Style.
				StyleFontEditor fontEditor = new StyleFontEditor(ServiceProvider, designer.Style);

				var stack = Stack(
					hiddenEditor,
					intervalEditor,
					Category(
						GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesLineGroup,
						Grid(
							new Control[,]
							{
								{ lineStyleEditor, lineWidthEditor },
							}, false),
						lineColorEditor),
					showLabelsEditor,
					Grid(
						new Control[,]
						{
							{ labelsFormatEditor, labelPositionEditor }
						}, false),
					Category(
						GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportGridlinesFontGroup,
						fontEditor));
				AutoScroll = true;
				Controls.Add(stack);
			}
		}

		public class ViewPage : ItemBasePage<ViewportViewDesigner>
		{
			/// <summary>
			/// Four UI choices map onto three stored ViewType values: Layer and Element both store
			/// ViewType.Element and differ only in which editors the page shows.
			/// </summary>
			private enum ViewTypes
			{
				Custom,
				Layer,
				Element,
				All
			}

			/// <summary>
			/// Controls added for the currently selected mode, recorded so UpdateViewEditors can
			/// remove them when another radio button is chosen.
			/// </summary>
			private readonly List<Control> _currentEditorControls = new List<Control>();

			public ViewPage(IServiceProvider serviceProvider) : base(serviceProvider, "View_Panel")
			{
			}

			/// <summary>
			/// Handlers are attached before the initial Checked assignment, so checking the button
			/// that matches the stored view type runs the handler, which writes that type back and
			/// builds the matching editors.
			/// </summary>
			protected override void InitializeControls(Control.ControlCollection controls, ViewportViewDesigner designer)
			{
				AddHeader(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewCenterAndZoom);

				var customRadio = new RadioButtonEx(ServiceProvider)
				{
					Tag = ViewTypes.Custom,
					Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewCustom
				};
				Controls.Add(customRadio);

				var layerRadio = new RadioButtonEx(ServiceProvider)
				{
					Tag = ViewTypes.Layer,
					Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewLayer
				};
				Controls.Add(layerRadio);

				var elementRadio = new RadioButtonEx(ServiceProvider)
				{
					Tag = ViewTypes.Element,
					Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewElement
				};
				Controls.Add(elementRadio);

				var dataBoundRadio = new RadioButtonEx(ServiceProvider)
				{
					Tag = ViewTypes.All,
					Text = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewDataBound
				};
				Controls.Add(dataBoundRadio);

				// CheckedChanged also fires for the button being cleared; the early return makes
				// only the newly checked button do the work.
				void radioButtonOnCheckedChanged(object o, EventArgs args)
				{
					var rb = (RadioButton) o;
					if (!rb.Checked)
					{
						return;
					}

					ViewTypes viewType = (ViewTypes)rb.Tag;
					switch (viewType)
					{
						case ViewTypes.Custom:
							designer.ViewTypeProperty.SetValue(designer, ViewType.Custom);
							break;
						// Layer and Element share the stored value; for example, picking Layer
						// stores ViewType.Element but passes Layer on, so only the zoom editor
						// appears.
						case ViewTypes.Layer:
						case ViewTypes.Element:
							designer.ViewTypeProperty.SetValue(designer, ViewType.Element);
							break;
						case ViewTypes.All:
							designer.ViewTypeProperty.SetValue(designer, ViewType.DataBound);
							break;
					}
					// Passes the UI choice, not the stored ViewType, so Layer and Element can show
					// different editors.
					UpdateViewEditors(designer, viewType);
				}
				customRadio.CheckedChanged += radioButtonOnCheckedChanged;
				layerRadio.CheckedChanged += radioButtonOnCheckedChanged;
				elementRadio.CheckedChanged += radioButtonOnCheckedChanged;
				dataBoundRadio.CheckedChanged += radioButtonOnCheckedChanged;

				// A stored Element type is shown as Element when binding fields exist and as Layer
				// otherwise; a value not matched here leaves every radio button unchecked and no
				// mode editors added.
				switch (designer.ViewType)
				{
					case ViewType.DataBound:
						dataBoundRadio.Checked = true;
						break;
					case ViewType.Element:
						if (designer.BindingFields.Count > 0)
						{
							elementRadio.Checked = true;
						}
						else
						{
							layerRadio.Checked = true;
						}
						break;
					case ViewType.Custom:
						customRadio.Checked = true;
						break;
				}
			}

			/// <summary>
			/// Removes the controls tracked for the previous mode, then adds editors for the new
			/// one with zoom always last. Custom gives CenterX, CenterY, Zoom; Element gives layer
			/// name, spacer, binding fields, Zoom; Layer and All give Zoom alone.
			/// </summary>
			private void UpdateViewEditors(ViewportViewDesigner designer, ViewTypes viewType)
			{
				foreach (Control control in _currentEditorControls)
				{
					Controls.Remove(control);
				}

				if (viewType == ViewTypes.Custom)
				{
					// The control returned by AddEditor is recorded so the next mode switch can
					// remove it.
					_currentEditorControls.Add(AddEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewCenterXLabel, designer, designer.CenterXProperty.Name));
					_currentEditorControls.Add(AddEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewCenteryLabel, designer, designer.CenterYProperty.Name));
				}
				else if (viewType == ViewTypes.Element)
				{
					_currentEditorControls.Add(AddEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewLayerLabel, designer, designer.LayerNameProperty.Name));

					// A 10-pixel empty label that spaces the layer name editor from the binding
					// fields list; it is tracked like the editors so it is removed on a switch.
					var spacer = new Label {Height = 10};
					Controls.Add(spacer);
					_currentEditorControls.Add(spacer);

					// Edits designer.BindingFields directly, so additions and removals change the
					// collection that the initial Layer/Element choice counts.
					var bindingFieldsEditor = new BindingFieldsCollectionEditor(ServiceProvider, designer.BindingFields);
					Controls.Add(bindingFieldsEditor);
					_currentEditorControls.Add(bindingFieldsEditor);
				}
				_currentEditorControls.Add(AddEditor(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewZoomLabel, designer, designer.ZoomProperty.Name));
			}
		}

		private class BindingFieldsCollectionEditor : CollectionEditor<MapBindingFieldPair, ViewportViewDesigner.BindingFieldDesigner>
		{
			public BindingFieldsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<MapBindingFieldPair, ViewportViewDesigner.BindingFieldDesigner> collection) : base(serviceProvider, collection)
			{
				// Initialize runs after the base constructor has stored the service provider and
				// collection.
				Initialize();
			}

			protected override IEnumerable<Control> CreateItemEditors()
			{
				// Each enumeration builds a fresh designer over a new empty pair, and both yielded
				// editors share it: one for the field name and one for the binding expression,
				// each with its label above.
				ViewportViewDesigner.BindingFieldDesigner designer = new ViewportViewDesigner.BindingFieldDesigner(new MapBindingFieldPair());
				yield return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewFieldNameLabel, designer, designer.FieldNameProperty.Name);
				yield return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewValueLabel, designer, designer.BindingExpressionProperty.Name);
			}

			protected override ListViewItem ToNestedViewItem(ViewportViewDesigner.BindingFieldDesigner itemDesigner)
			{
				MapBindingFieldPair mbf = itemDesigner.Component;
				// FieldName fills argument 0 and BindingExpression argument 1 of the resource
				// template, giving one list line per pair.
				return new ListViewItem(String.Format(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Map.ViewportViewBindingFieldListItemTemplate, mbf.FieldName, mbf.BindingExpression));
			}
		}
	}
}
