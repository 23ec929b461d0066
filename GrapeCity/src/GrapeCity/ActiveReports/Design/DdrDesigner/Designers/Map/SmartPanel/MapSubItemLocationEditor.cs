/*
 * Provides a reusable location editor for map sub-items such as the legend, color scale and title,
 * and also the smart-panel pages for a map title. MapSubItemLocationEditor is a one-row,
 * two-column TableLayoutContainer that binds position and dock-outside-viewport editors to a
 * MapLocationDesigner. MapTitlePages builds general, appearance and font pages over
 * MapTitleDesigner, and its appearance page extends the shared map appearance page.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal sealed class MapSubItemLocationEditor : TableLayoutContainer
	{
		/// <summary>
		/// Label text for the dock-outside-viewport editor, built once per instance from the item
		/// type text.
		/// </summary>
		private readonly string _outsideViewportText;

		public MapSubItemLocationEditor(IServiceProvider sp, MapLocationDesigner designer, string type)
			: base(sp, designer, false, 1, 2)
		{
			// The format resource receives the type string, for example the legend-specific
			// resource from LegendPages, so each sub-item gets its own wording. This field must be
			// set before CreateControls reads it.
			_outsideViewportText = string.Format(
				Resources.MapSmartPanel.MapSubitemLocationEditor_OutsideViewport, type);

			InitializeComponent();
		}

		protected override void CreateControls(object designer)
		{
			LabelText = Resources.MapSmartPanel.MapSubItemlLocationLabel;
			// Position is bound by a literal property name, while docking uses a DataElementNames
			// constant. Both editors put the label above and indent one level.
			var position = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, Resources.MapSmartPanel.MapSubItemPositionLabel, designer, "Position")
			{
				Indentions = 1
			};
			var dockOutsideViewport = new TypedValueEditor(
				ServiceProvider, LayoutStyle.LabelAbove, _outsideViewportText, designer, DataElementNames.DockOutsideViewport)
			{
				Indentions = 1
			};
			// Position goes in the left cell and dock-outside-viewport in the right.
			this.Editors[0, 0] = position;
			this.Editors[0, 1] = dockOutsideViewport;
		}
	}

	internal static class MapTitlePages
	{
		public class GeneralPage : ItemBasePage<MapTitleDesigner>
		{
			public GeneralPage(IServiceProvider sp) 
				: base(sp, "General_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, MapTitleDesigner designer)
			{
				var location = new MapSubItemLocationEditor(ServiceProvider, designer.Location, Resources.MapSmartPanel.MapTitleDockOutsideRoot);
				var textControl = CreateEditor(Resources.CommonSmartPanel.TextLabel, designer, designer.TextProperty.Name);
				controls.Add(location);
				controls.Add(textControl);
				// The alignment editors fill the first row, and the angle editor's row has null as
				// its second cell.
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider, new TypedValueEditor[,]
						{
						{
							CreateEditor(Resources.CommonSmartPanel.HorizontalAlignmentLabel, designer, Styles.TextAlign),
							CreateEditor(Resources.CommonSmartPanel.VerticalAlignmentLabel, designer, Styles.VerticalAlign)
						},
						{
							CreateEditor(Resources.MapSmartPanel.AngleLabel, designer, designer.AngleProperty.Name),
							null
						}
						})
					);
			}
		}

		public class AppearancePage : MapPages.AppearancePage<MapTitleDesigner>
		{
			public AppearancePage(IServiceProvider sp) 
				: base(sp)
			{
			}

			protected override void InitializeControls(ControlCollection controls, MapTitleDesigner designer)
			{
				// The shared border and background groups are built first, so the shadow editors
				// are added after them.
				base.InitializeControls(controls, designer);
				AddTable(new TypedValueEditor[,]
				{
					{
						CreateEditor(Resources.MapSmartPanel.ShadowOffsetLabel, designer, Styles.ShadowOffset),
						CreateEditor(Resources.MapSmartPanel.TextShadowOffsetLabel, designer, designer.TextShadowOffsetProperty.Name)
					}
				});
			}
		}

		public class FontPage : ItemBasePage<MapTitleDesigner>
		{
			public FontPage(IServiceProvider sp)
				: base(sp, "Font_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, MapTitleDesigner designer)
			{
				var style = designer.Style;
				controls.Add(
					new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.CommonSmartPanel.Font });
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider,
						new Control[,]
						{
							{
								CreateEditor(Resources.CommonSmartPanel.FontFamily, style.Font, style.Font.FontFamilyProperty.Name, style, style.FontProperty.Name),
								CreateEditor(Resources.CommonSmartPanel.FontSize, style.Font, style.Font.FontSizeProperty.Name, style, style.FontProperty.Name)
							},
							{
								CreateEditor(Resources.CommonSmartPanel.FontStyle, style.Font, style.Font.FontStyleProperty.Name, style, style.FontProperty.Name),
								CreateEditor(Resources.CommonSmartPanel.FontWeight, style.Font, style.Font.FontWeightProperty.Name, style, style.FontProperty.Name)
							},
							{
								CreateEditor(Resources.CommonSmartPanel.FontColor, style, style.ColorProperty.Name),
								CreateEditor(Resources.CommonSmartPanel.FontDecoration, style, style.TextDecorationProperty.Name)
							}
						})
					.Indent());
			}
		}
	}
}
