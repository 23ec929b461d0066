/*
 * Builds the smart-panel pages for the map item itself, plus a generic appearance page that map
 * sub-items reuse. PageBase stores the MapDesigner, which the general, visibility and data output
 * pages read the report item and property names from. InitializeControls still receives an
 * ItemDesignerBase to bind editors to. AppearancePage<T> works with any ItemDesignerBase and
 * builds the border and background groups; subclasses can call it and then append more editors.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class MapPages
	{
		internal abstract class PageBase : ItemBasePage<ItemDesignerBase>
		{
			protected PageBase(IServiceProvider sp, MapDesigner designer, string panelName) 
				: base(sp, panelName)
			{
				// A missing map designer fails at construction with ArgumentNullException, after
				// the base constructor has already run, instead of failing later inside
				// InitializeControls.
				if(designer == null)
				{
					throw new ArgumentNullException(nameof(designer));
				}
				MapDesigner = designer;
			}

			protected MapDesigner MapDesigner { get; private set; }

		}

		internal class GeneralPage : PageBase
		{
			public GeneralPage(IServiceProvider sp, MapDesigner designer)
				: base(sp, designer, "General_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, ItemDesignerBase designer)
			{
				controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, MapDesigner.ReportItem));
				// The editors target the designer argument, but their property names come from the
				// stored MapDesigner's descriptors.
				AddTable(new[,]
				{
					{
						CreateEditor(Resources.MapSmartPanel.Antialiasing, designer, MapDesigner.AntiAliasingProperty.Name),
						CreateEditor(Resources.MapSmartPanel.AntialiasingQuality, designer, MapDesigner.TextAntiAliasingQualityProperty.Name)
					}
				});
			}
		}

		internal class VisibilityPage : PageBase
		{
			public VisibilityPage(IServiceProvider sp, MapDesigner designer) : base(sp, designer, "Visibility_Panel") { }
			protected override void InitializeControls(ControlCollection controls, ItemDesignerBase designer)
			{
				// The wrapper pairs the report item's Visibility with the report item itself
				// before handing it to the editor.
				var visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(
					MapDesigner.ReportItem.Visibility, MapDesigner.ReportItem));
				controls.Add(visibilityEditor);
			}
		}

		internal class AppearancePage<T> : ItemBasePage<T> where T : ItemDesignerBase
		{
			/// <summary>
			/// Without options the page uses Options.Default, which has no flags set.
			/// </summary>
			public AppearancePage(IServiceProvider sp)
				: this(sp, Options.Default)
			{
			}

			public AppearancePage(IServiceProvider sp, Options options)
				: base(sp, "Appearance_Panel")
			{
				_options = options;
			}

			protected override void InitializeControls(ControlCollection controls, T designer)
			{
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.CommonSmartPanel.Border });
				// Border style and width share a row; border color follows as its own indented
				// editor.
				controls.Add(TableLayoutContainer.Create(ServiceProvider, new TypedValueEditor[,]
					{
						{
							CreateEditor(Resources.CommonSmartPanel.BorderStyleLabel, designer, Styles.BorderStyle),
							CreateEditor(Resources.CommonSmartPanel.BorderWidthLabel, designer, Styles.BorderWidth)
						}
					}).Indent());
				controls.Add(CreateEditor(Resources.CommonSmartPanel.BorderColorLabel, designer, Styles.BorderColor).Indent());

				controls.Add(
					new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.CommonSmartPanel.BackgroundLabel });
				AddEditor(Resources.CommonSmartPanel.BackgroundColorLabel, designer, Styles.BackgroundColor).Indent();
				AddEditor(Resources.CommonSmartPanel.BackgroundFillGradientLabel, designer, Styles.BackgroundGradientType).Indent();
				AddEditor(Resources.CommonSmartPanel.BackgroundFillGradientEndColorLabel, designer, Styles.BackgroundGradientEndColor).Indent();
			}

			/// <summary>
			/// The flag values combine bitwise: Default is zero and ShadowOffset is the lowest bit.
			/// </summary>
			[Flags]
			public enum Options
			{
				Default = 0x0000,
				ShadowOffset = 0x0001,
			}
			private readonly Options _options;
		}

		internal class DataOutputPage : PageBase
		{
			public DataOutputPage(IServiceProvider sp, MapDesigner designer) : base(sp, designer, "DataOutput_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, ItemDesignerBase designer)
			{
				var editor = new ElementNameAndOutputEditor(ServiceProvider, MapDesigner.ReportItem, false, false);
				controls.Add(editor);
			}
		}
	}
}
