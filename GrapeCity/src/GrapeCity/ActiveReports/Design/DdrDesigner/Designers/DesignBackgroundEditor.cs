/*
 * Smart-panel page with a heading and a single true/false editor that switches design-time
 * background rendering for the report being designed. The flag is not a model field: it is kept as
 * the report custom property "report:DesignTimeBackgroundRendering", which is present only while
 * the flag is true. Layout is computed lazily in DoLayout and cached in _cachedLayoutSize.
 * OnLayout clears the cache before recomputing, and GetDesiredSize returns the cached result.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignBackgroundEditor : ReportPageBase, ILayoutElement
	{
		/// <summary>
		/// Runs once per type, before the constructor reads the CommonSmartPanel strings in
		/// InitializeComponent.
		/// </summary>
		static DesignBackgroundEditor()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonSmartPanel));
		}

		private ControlGroupHeadingLabel _editorLabel;
		private Size _cachedLayoutSize = Size.Empty;
		private TypedValueEditor _displaySettingsEditor;
		/// <summary>
		/// Stays false while the child controls are being built, so any layout requested during
		/// that time returns the empty size without positioning anything.
		/// </summary>
		private bool _isInitialized;

		public DesignBackgroundEditor(ReportDesigner designer) : base(designer, true)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_isInitialized = false;

			_editorLabel = new ControlGroupHeadingLabel(ServiceProvider);

			_displaySettingsEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.DesignTimeBackgroundRendering,
				this, nameof(DesignTimeBackground));

			using (SuspendLayoutTransaction.Create(this))
			{
				_editorLabel.Text = CommonSmartPanel.BackgroundDesignSection;

				_displaySettingsEditor.Indentions = 1;

				Controls.Add(_editorLabel);
				Controls.Add(_displaySettingsEditor);
			}

			_isInitialized = true;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			_cachedLayoutSize = Size.Empty;	// this is to make sure the layout is done properly
			DoLayout();
		}

		private Size DoLayout()
		{
			// Recomputes only when the cache was cleared; otherwise the last size is reused.
			if (_isInitialized && (_cachedLayoutSize == Size.Empty))
			{
				using (new SuspendLayoutTransaction(this,true))
				{
					int indent = LayoutUtils.GetIndention(ControlRendering, _editorLabel);
					int width = ClientSize.Width - indent;
					int top = 0;

					// Height is not in BoundsSpecified, so the label keeps its own height; only
					// its position and width are set.
					_editorLabel.SetBounds(indent, top, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

					var gap = LayoutUtils.GetGap(ControlRendering, _editorLabel, _displaySettingsEditor);
					// Example: label bottom 20 and gap 6 give top 26; an editor 24 high then
					// yields a cached height of 50.
					top = _editorLabel.Bottom + gap;

					indent = LayoutUtils.GetIndention(ControlRendering, _displaySettingsEditor);
					_displaySettingsEditor.SetBounds(indent, top, Width - indent, _displaySettingsEditor.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

					// Desired height ends at the editor's bottom edge, and the width is the
					// panel's current width.
					_cachedLayoutSize = new Size(Width, _displaySettingsEditor.Bottom);
				}
			}

			return _cachedLayoutSize;
		}

		[Browsable(false)]
		public bool DesignTimeBackground
		{
			get
			{
				var report = ReportDesigner.Component as Report;
				if (report != null)
				{
					var prop = report.CustomProperties["report:DesignTimeBackgroundRendering"];
					if (prop == null)
						return false;
					bool val;
					// If the stored text does not parse as a boolean, TryParse leaves val false.
					bool.TryParse(prop.Value.ToString(), out val);
					return val;
				}

				// Components that are not a Report always read as false.
				return false;
			}
			set
			{
				var report = ReportDesigner.Component as Report;
				if (report == null)
					return;

				var target = report.CustomProperties["report:DesignTimeBackgroundRendering"];

				// Clearing the flag removes the custom property entirely instead of storing
				// "False".
				if (!value)
				{
					if (target != null)
						report.CustomProperties.Remove(target);
				}
				else
				{
					if (target == null)
					{
						target = new CustomPropertyDefinition("report:DesignTimeBackgroundRendering",
							ExpressionInfo.FromString(value.ToString()));
						report.CustomProperties.Add(target);
					}
					else
					{
						target.Value = ExpressionInfo.FromString(value.ToString());
					}
				}
				
				// Writing CustomProperties back through the designer's shadow property descriptor
				// makes the designer see the change; when no such property exists, the null check
				// skips it.
				var prop = ReportDesigner.ShadowProperties[nameof(GrapeCity.ActiveReports.PageReportModel.Report.CustomProperties)];
				prop?.SetValue(report, report.CustomProperties);
			}
		}

		Size ILayoutElement.GetDesiredSize(Size availableSize) => DoLayout();
	}
}
