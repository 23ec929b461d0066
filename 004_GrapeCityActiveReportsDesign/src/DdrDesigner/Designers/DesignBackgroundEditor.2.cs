/*
 * Builds a designer panel section with a heading and one editor that turns design-time background
 * rendering of a page report on or off. The editor is bound to DesignTimeBackground, which keeps
 * the flag as a report custom property. After each change it sets the collection again through the
 * designer's shadow properties. DoLayout positions both controls and caches the resulting size.
 * OnLayout clears that cache, and GetDesiredSize returns what DoLayout produces.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed partial class DesignBackgroundEditor : ReportPageBase, ReportViewerWinForms.UI.ILayoutElement
	{
		static DesignBackgroundEditor()
		{
			// Runs once for the type, before the constructor and InitializeComponent read
			// CommonSmartPanel strings.
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(global::GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel));
		}

		public DesignBackgroundEditor(ReportDesigner host) : base(host, true)
		{
			// An empty size means the layout has not been computed yet.
			_cachedLayoutSize = Size.Empty;
			InitializeComponent();
		}

		/// <summary>
		/// _isInitialized becomes true only after both controls are created and added, so DoLayout
		/// ignores layout passes raised while they are being built.
		/// </summary>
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
			// Clearing the cache makes DoLayout recompute the positions on every layout pass.
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_isInitialized)
			{
				if (_cachedLayoutSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						int indention = LayoutUtils.GetIndention(ControlRendering, _editorLabel);

						int width = ClientSize.Width - indention;
						int top = 0;
						// The height of 0 is ignored because only X, Y and Width are specified, so
						// the label keeps its own height.
						_editorLabel.SetBounds(indention, top, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

						int gap = LayoutUtils.GetGap(ControlRendering, _editorLabel, _displaySettingsEditor);
						top = _editorLabel.Bottom + gap;
						indention = LayoutUtils.GetIndention(ControlRendering, _displaySettingsEditor);
						_displaySettingsEditor.SetBounds(indention, top, Width - indention, _displaySettingsEditor.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

						// For example, an editor placed at top 20 with height 24 gives a desired
						// height of 44 at full width.
						_cachedLayoutSize = new Size(Width, _displaySettingsEditor.Bottom);
					}
				}
			}
			return _cachedLayoutSize;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DesignTimeBackground
		{
			get
			{
				var report = ReportDesigner.Component as PageReportModel.Report;
				if (report != null)
				{
					var customProperty = report.CustomProperties["report:DesignTimeBackgroundRendering"];
					if (customProperty == null)
						return false;
					// A value that does not parse as a bool leaves renderBackground false.
					bool.TryParse(customProperty.Value.ToString(), out bool renderBackground);
					return renderBackground;
				}
				return false;
			}
			set
			{
				var report = ReportDesigner.Component as PageReportModel.Report;
				if (report == null)
					return;

				var customProperty = report.CustomProperties["report:DesignTimeBackgroundRendering"];

				// False removes the property instead of storing it, so an absent property and
				// false read the same.
				if (value == false)
				{
					if (customProperty != null)
						report.CustomProperties.Remove(customProperty);
				}
				else
				{
					if (customProperty == null)
					{
						customProperty = new PageReportModel.CustomPropertyDefinition("report:DesignTimeBackgroundRendering", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(value.ToString()));
						report.CustomProperties.Add(customProperty);
					}
					else
						customProperty.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(value.ToString());
				}

				// Sets the collection again through the shadow property, but only when the
				// designer has one.
				var customProperties = ReportDesigner.ShadowProperties["CustomProperties"];
				if (customProperties != null)
				{
					customProperties.SetValue(report, report.CustomProperties);
				}
			}
		}

		Size ReportViewerWinForms.UI.ILayoutElement.GetDesiredSize(Size constraints)
		{
			// The constraints are not used, and the cached layout size is returned.
			return DoLayout();
		}
	}
}
