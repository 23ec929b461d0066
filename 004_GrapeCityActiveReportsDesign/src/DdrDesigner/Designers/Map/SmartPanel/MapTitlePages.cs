/*
 * Builds the smart-panel pages for a map title: a general page, an appearance page and a font
 * page, each filling a control collection with editors bound to a MapTitleDesigner's properties or
 * style. Each page supplies its controls through an InitializeControls override. The general and
 * font pages add their editors directly, while the appearance page adds one table row after its
 * base page's controls.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class MapTitlePages
	{
		public class GeneralPage : ItemBasePage<MapTitleDesigner>
		{
			public GeneralPage(IServiceProvider sp) : base( sp, "General_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection top, MapTitleDesigner designer)
			{
				var locationEditor = new MapSubItemLocationEditor(ServiceProvider, designer.Location, MapSmartPanel.MapTitleDockOutsideRoot);
				var textEditor = CreateEditor(CommonSmartPanel.TextLabel, designer, designer.TextProperty.Name);
				top.Add(locationEditor);
				top.Add(textEditor);

				// Each inner array is a grid row of two cells. The null leaves the cell beside the
				// angle editor empty.
				top.Add(TableLayoutContainer.Create(ServiceProvider, new[,]
				{
					{
						CreateEditor(CommonSmartPanel.HorizontalAlignmentLabel,
							designer,
							Styles.TextAlign),
						CreateEditor(CommonSmartPanel.VerticalAlignmentLabel,
							designer,
							Styles.VerticalAlign)
					},
					{
						CreateEditor(MapSmartPanel.AngleLabel,
							designer,
							designer.AngleProperty.Name),
						null
					}
				}));
			}
		}

		public class AppearancePage : MapPages.AppearancePage<MapTitleDesigner>
		{
			public AppearancePage(IServiceProvider sp) : base(sp)
			{
			}

			protected override void InitializeControls(Control.ControlCollection top, MapTitleDesigner designer)
			{
				// Calling the base first adds the shared map appearance controls before the shadow
				// offset row.
				base.InitializeControls(top, designer);
				AddTable(new[,]
				{
					{
						CreateEditor(MapSmartPanel.ShadowOffsetLabel, designer, Styles.ShadowOffset),
						CreateEditor(MapSmartPanel.TextShadowOffsetLabel, designer,
							designer.TextShadowOffsetProperty.Name)
					}
				});
			}
		}

		public class FontPage : ItemBasePage<MapTitleDesigner>
		{
			public FontPage(IServiceProvider sp) : base(sp, "Font_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection top, MapTitleDesigner designer)
			{
				// Reads the style once so every font editor below binds to the same style
				// instance.
				var style = designer.Style;
				top.Add(new ControlGroupHeadingLabel(ServiceProvider)
				{
					Text = CommonSmartPanel.Font
				});

				top.Add(TableLayoutContainer.Create(ServiceProvider, new[,]
				{
					{
						CreateEditor(CommonSmartPanel.FontFamily,
							style.Font,
							style.Font.FontFamilyProperty.Name,
							style,
							style.FontProperty.Name),
						CreateEditor(CommonSmartPanel.FontSize,
							style.Font,
							style.Font.FontSizeProperty.Name,
							style,
							style.FontProperty.Name),
					},
					{
						CreateEditor(CommonSmartPanel.FontStyle,
							style.Font,
							style.Font.FontStyleProperty.Name,
							style,
							style.FontProperty.Name),
						CreateEditor(
							CommonSmartPanel.FontWeight,
							style.Font,
							style.Font.FontWeightProperty.Name,
							style,
							style.FontProperty.Name),
					},
					{
						CreateEditor(CommonSmartPanel.FontColor, style, style.ColorProperty.Name),
						CreateEditor(CommonSmartPanel.FontDecoration, style, style.TextDecorationProperty.Name)
					}
				}).Indent(1));
			}
		}
	}
}
