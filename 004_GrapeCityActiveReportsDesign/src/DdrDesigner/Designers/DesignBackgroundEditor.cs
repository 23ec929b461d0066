/*
 * Shows a headed section with one editor that toggles the report's design-time background flag,
 * kept as a custom property on the report. The TypedValueEditor is bound by name to
 * DesignTimeBackground, whose getter parses that custom property and whose setter adds, updates or
 * removes it, then passes the collection through the designer's CustomProperties shadow property.
 * Layout stacks the label over the editor and caches the resulting size, which OnLayout clears and
 * GetDesiredSize returns.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed partial class DesignBackgroundEditor : ReportPageBase, ReportViewerWinForms.UI.ILayoutElement
	{
		/// <summary>
		/// Key of the custom property; the flag reads true only when this property exists and its
		/// value parses as true.
		/// </summary>
		private const string DesignTimeBackgroundCustomPropertyName = "report:DesignTimeBackgroundRendering";

		static DesignBackgroundEditor()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources.SmartPanels.Common));
		}

		public DesignBackgroundEditor(ReportDesigner reportDesigner) : base(reportDesigner, isTransparent: true)
		{
			InitializeComponent();
		}

		#region Panel layout

		private Size _cachedLayoutSize = Size.Empty;

		private ControlGroupHeadingLabel _editorLabel = null!;

		private TypedValueEditor _displaySettingsEditor = null!;

		/// <summary>
		/// _isInitialized stays false until both controls are created and added, so any DoLayout
		/// call in the meantime does nothing and leaves the cache empty.
		/// </summary>
		void InitializeComponent()
		{
			_isInitialized = false;
			_editorLabel = new ControlGroupHeadingLabel(ServiceProvider);
			_displaySettingsEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel,
				Resources.SmartPanels.Common.DesignTimeBackgroundRendering, this, nameof(DesignTimeBackground));
			using (SuspendLayoutTransaction.Create(this))
			{
				_editorLabel.Text = Resources.SmartPanels.Common.BackgroundDesignSection;
				_displaySettingsEditor.Indentions = 1;
				Controls.Add(_editorLabel);
				Controls.Add(_displaySettingsEditor);
			}

			_isInitialized = true;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Clearing the cache forces DoLayout to recompute; without it a resize would keep
			// returning the old size.
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_isInitialized && _cachedLayoutSize.IsEmpty)
			{
				using (new SuspendLayoutTransaction(this, performLayout: true))
				{
					var indention = LayoutUtils.GetIndention(ControlRendering, _editorLabel);
					var layoutWidth = ClientSize.Width - indention;
					var top = 0;
					
					// Height is left out of BoundsSpecified so the label keeps its own height;
					// with ClientSize.Width 300 and indention 8, the label is placed at x 8 and
					// spans 292 pixels.
					_editorLabel.SetBounds(indention, top, layoutWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					var gap = LayoutUtils.GetGap(ControlRendering, _editorLabel, _displaySettingsEditor);
					top = _editorLabel.Bottom + gap;

					indention = LayoutUtils.GetIndention(ControlRendering, _displaySettingsEditor);
					_displaySettingsEditor.SetBounds(indention, top, Width - indention,
						_displaySettingsEditor.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					_cachedLayoutSize = new Size(Width, _displaySettingsEditor.Bottom);
				}
			}

			return _cachedLayoutSize;
		}

		#endregion

		#region Design time properties editor

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DesignTimeBackground
		{
			get
			{
				if (ReportDesigner.Component is Report report)
				{
					var property = report.CustomProperties[DesignTimeBackgroundCustomPropertyName];
					if (property == null) return false;
					// A failed parse leaves value false, so an unparsable stored value reads as
					// false.
					bool.TryParse(property.Value.ToString(), out var value);
					return value;
				}
				return false;
			}
			set
			{
				if (!(ReportDesigner.Component is Report report)) return;
				var property = report.CustomProperties[DesignTimeBackgroundCustomPropertyName];
				// False is represented by removing the property, not by storing "False".
				if (!value)
				{
					if (property != null)
					{
						report.CustomProperties.Remove(property);
					}
				}
				else
				{
					if (property == null)
					{
						property = new CustomPropertyDefinition(DesignTimeBackgroundCustomPropertyName,
							ExpressionInfo.FromString(value.ToString()));
						report.CustomProperties.Add(property);
					}
					else
					{
						property.Value = ExpressionInfo.FromString(value.ToString());
					}
				}

				// Passes the changed collection through the designer's CustomProperties shadow
				// property; when none is found, only the model's collection has changed.
				var sp = ReportDesigner.ShadowProperties["CustomProperties"];
				sp?.SetValue(report, report.CustomProperties);
			}
		}
		private bool _isInitialized;
		#endregion

		Size ReportViewerWinForms.UI.ILayoutElement.GetDesiredSize(Size availableSize)
		{
			return DoLayout();
		}
	}
}
