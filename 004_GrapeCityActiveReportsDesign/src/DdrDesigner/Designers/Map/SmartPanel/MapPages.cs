/*
 * Builds the pages of the map's smart panel. Each page passes a panel name to its base class and,
 * in its InitializeControls override, adds editors to the given control collection. Pages derived
 * from PageBase keep the MapDesigner given at construction and bind their editors to its report
 * item or properties. The generic appearance page needs no MapDesigner; it binds border and
 * background style editors to whatever designer InitializeControls receives.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
using MapComponent = GrapeCity.ActiveReports.Map.MapComponent;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Map.SmartPanel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class MapPages
	{
		#region PageBase
		/// <summary>
		/// Common base for the map-specific pages; it requires a MapDesigner so overrides can reach
		/// MapDesigner.ReportItem without null checks.
		/// </summary>
		internal abstract class PageBase : ItemBasePage<ItemDesignerBase>
		{
			protected PageBase(IServiceProvider serviceProvider, MapDesigner designer, string panelName) : base(serviceProvider, panelName)
			{
				// A missing designer fails at construction, not later when InitializeControls
				// dereferences MapDesigner.
				if (designer == null)
					throw new ArgumentNullException(nameof(designer));
				MapDesigner = designer;
			}

			/// <summary>
			/// Assigned only in the constructor, so it never becomes null afterwards.
			/// </summary>
			protected MapDesigner MapDesigner { get; private set; }
		}
		#endregion // PageBase

		#region GeneralPage

		internal class GeneralPage : PageBase
		{
			#region Constructor

			public GeneralPage(IServiceProvider serviceProvider, MapDesigner designer)
				: base(serviceProvider, designer, "General_Panel")
			{
			}

			#endregion

			protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
			{
				// Added before the table, so the name and tooltip editor comes first in the
				// collection.
				controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, MapDesigner.ReportItem));
				// One row with two cells puts the antialiasing and text antialiasing quality
				// editors side by side. Each is bound by the Name of a MapDesigner property
				// descriptor through the designer argument.
				AddTable(
					new[,]
					{
						{
							CreateEditor(Resources.SmartPanels.Map.Antialiasing, designer, MapDesigner.AntiAliasingProperty.Name),
							CreateEditor(Resources.SmartPanels.Map.AntialiasingQuality, designer, MapDesigner.TextAntiAliasingQualityProperty.Name)
						}
					});
			}
		}
		#endregion // GeneralPage

		#region VisibilityPage

		internal class VisibilityPage : PageBase
		{
			#region Constructor

			public VisibilityPage(IServiceProvider serviceProvider, MapDesigner designer)
				: base(serviceProvider, designer, "Visibility_Panel")
			{
			}

			#endregion
			#region ItemStyleBase override

			protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
			{
				// The wrapper receives both the item's Visibility object and the item itself, each
				// taken from the same cast of MapDesigner.ReportItem.
				var visWrapper = new VisibilityWrapper(((ReportItem)MapDesigner.ReportItem).Visibility, (ReportItem)MapDesigner.ReportItem);
				controls.Add(new VisibilityEditor(ServiceProvider, visWrapper));
			}

			#endregion
		}
		#endregion

		#region AppearancePage

		/// <summary>
		/// Not derived from PageBase, so any ItemDesignerBase subtype can use it; its editors bind
		/// to style property names on the designer given to InitializeControls.
		/// </summary>
		internal class AppearancePage<T> : ItemBasePage<T> where T : ItemDesignerBase
		{
			#region Options

			/// <summary>
			/// Flag values combine bitwise; Default is zero, meaning no option set.
			/// </summary>
			[Flags]
			public enum Options
			{
				Default = 0,
				ShadowOffset = 1,
			}
			#endregion

			private readonly Options _options;

			#region Constructor

			public AppearancePage(IServiceProvider serviceProvider)
				: this(serviceProvider, Options.Default)
			{
			}

			public AppearancePage(IServiceProvider serviceProvider, Options options)
				: base(serviceProvider, "Appearance_Panel")
			{
				_options = options;
			}
			#endregion

			/// <summary>
			/// Builds two headed groups, Border then Background, each editor indented one level
			/// under its heading. Border style and width share a one-row table, and border color
			/// sits on its own row.
			/// </summary>
			protected override void InitializeControls(Control.ControlCollection controls, T designer)
			{
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.SmartPanels.Common.Border });
				controls.Add(
					TableLayoutContainer.Create(ServiceProvider,
							new[,]{
								{
									CreateEditor(Resources.SmartPanels.Common.BorderStyleLabel, designer,
										Styles.BorderStyle),
									CreateEditor(Resources.SmartPanels.Common.BorderWidthLabel, designer,
										Styles.BorderWidth)
								}
							}).Indent(1));
				controls.Add(CreateEditor(Resources.SmartPanels.Common.BorderColorLabel, designer, Styles.BorderColor).Indent(1));
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.SmartPanels.Common.BackgroundLabel });
				AddEditor(Resources.SmartPanels.Common.BackgroundColorLabel, designer, Styles.BackgroundColor).Indent(1);
				AddEditor(Resources.SmartPanels.Common.BackgroundFillGradientLabel, designer, Styles.BackgroundGradientType).Indent(1);
				AddEditor(Resources.SmartPanels.Common.BackgroundFillGradientEndColorLabel, designer, Styles.BackgroundGradientEndColor).Indent(1);
			}
		}
		#endregion // AppearancePage

		#region DataOutputPage
		internal class DataOutputPage : PageBase
		{
			public DataOutputPage(IServiceProvider serviceProvider, MapDesigner designer) : base(serviceProvider, designer, "DataOutput_Panel")
			{
			}
			protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
			{
				controls.Add(new ElementNameAndOutputEditor(ServiceProvider, MapDesigner.ReportItem, false, false));
			}
		}
		#endregion
	}
}
