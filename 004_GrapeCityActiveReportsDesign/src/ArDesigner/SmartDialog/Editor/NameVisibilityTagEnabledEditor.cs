/*
 * Groups editors for a component's name, Tag, Visible and optionally Enabled properties. The
 * shorter constructors default both flags to true. When both checkboxes are shown, layout puts
 * Visible and Enabled side by side on one row.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed partial class NameVisibilityTagEnabledEditor : SmartPanelControlGroupingBase
	{
		public NameVisibilityTagEnabledEditor(System.IServiceProvider serviceProvider, System.ComponentModel.IComponent component)
			: this(serviceProvider, component, true, true) { }

		public NameVisibilityTagEnabledEditor(System.IServiceProvider serviceProvider, System.ComponentModel.IComponent component, bool showEnabled)
			: this(serviceProvider, component, showEnabled, true) { }

		public NameVisibilityTagEnabledEditor(System.IServiceProvider serviceProvider, System.ComponentModel.IComponent component,
			bool showEnabled, bool showVisible)
			: base(serviceProvider, component)
		{
			_showEnabled = showEnabled;
			_showVisible = showVisible;
			// The flags must be set before this call, because InitializeComponent reads them to
			// decide which editors to create and add.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_reportItemNameEditor = new ReportItemNameEditor(ServiceProvider, _component as System.ComponentModel.IComponent);
			_tagEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Tag, _component, "Tag");
			_visibleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.Visible, _component, "Visible");
			if (_showEnabled)
			{
				_enabledEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.EnabledText, _component, "Enabled");
			}

			base.Controls.Add(_reportItemNameEditor);
			base.Controls.Add(_tagEditor);
			if (_showVisible)
			{
				base.Controls.Add(_visibleEditor);
			}

			if (_showEnabled)
			{
				base.Controls.Add(_enabledEditor);
			}
		}

		/// <summary>
		/// The layout runs after the base layout, so the Visible editor's Top is already set when
		/// Enabled is aligned to it.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			DoLayout();
		}

		private void DoLayout()
		{
			// With either checkbox hidden there is no pair to place side by side, so the base
			// layout is left as it is.
			if (!_showEnabled || !_showVisible)
			{
				return;
			}

			int gutter = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetGutter(ControlRendering, _visibleEditor, _enabledEditor);
			// Each half is the width less half the gutter; for Width 200 and gutter 8 both get 96,
			// and Enabled starts 8 past Visible's right edge.
			int editorWidth = Width / 2 - gutter / 2;

			_visibleEditor.Width = editorWidth;
			_enabledEditor.Width = editorWidth;
			_enabledEditor.Top = _visibleEditor.Top;
			_enabledEditor.Left = _visibleEditor.Right + gutter;
		}
	}
}
