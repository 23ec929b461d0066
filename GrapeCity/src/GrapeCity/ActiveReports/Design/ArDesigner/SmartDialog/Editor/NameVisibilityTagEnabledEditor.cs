/*
 * Groups a name editor, a tag editor and optional Visible and Enabled editors for one component in
 * a smart panel. The constructor flags decide which of the last two are added. Layout places them
 * side by side only when both are shown.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	internal sealed class NameVisibilityTagEnabledEditor : SmartPanelControlGroupingBase
	{
		#region Instance Fields

		private readonly bool _showEnabled;
		private readonly bool _showVisible;

		private ReportItemNameEditor _reportItemNameEditor;
		private TypedValueEditor _tagEditor;
		private TypedValueEditor _visibleEditor;
		private TypedValueEditor _enabledEditor;

		#endregion

		#region Constructors

		public NameVisibilityTagEnabledEditor(IServiceProvider serviceProvider, System.ComponentModel.IComponent component)
			: this(serviceProvider, component, true, true)
		{
		}

		public NameVisibilityTagEnabledEditor(IServiceProvider serviceProvider, System.ComponentModel.IComponent component, bool showEnabled)
			: this(serviceProvider, component, showEnabled, true)
		{
		}

		/// <summary>
		/// Both shorter overloads end here. The flags must be stored before InitializeComponent
		/// reads them.
		/// </summary>
		public NameVisibilityTagEnabledEditor(IServiceProvider serviceProvider, System.ComponentModel.IComponent component, bool showEnabled, bool showVisible) : base(serviceProvider, component)
		{
			_showEnabled = showEnabled;
			_showVisible = showVisible;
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

			Controls.Add(_reportItemNameEditor);
			Controls.Add(_tagEditor);
			if (_showVisible)
			{
				Controls.Add(_visibleEditor);
			}
			if (_showEnabled)
			{
				Controls.Add(_enabledEditor);
			}
		}

		#endregion

		#region Instance Methods

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			DoLayout();
		}

		private void DoLayout()
		{
			// With either editor hidden there is no pair to arrange, so positions stay as the base
			// layout left them.
			if (!_showEnabled || !_showVisible)
			{
				return;
			}
			var gutter = LayoutUtils.GetGutter(ControlRendering, _visibleEditor, _enabledEditor);
			// Halves the width around the gutter. For example, Width 301 and gutter 10 give 150 -
			// 5 = 145 per editor, and Enabled starts 10 pixels right of Visible on the same row.
			var newWidth = Width / 2 - gutter / 2;
			_visibleEditor.Width = newWidth;
			_enabledEditor.Width = newWidth;
			_enabledEditor.Top = _visibleEditor.Top;
			_enabledEditor.Left = _visibleEditor.Right + gutter;
		}

		#endregion
	}
}
