/*
 * Supplies design-time support for a subreport report item: property-grid entries, a painted
 * placeholder body, a smart-panel action list and a wizard entry point. The constructor registers
 * shadow properties using a throwaway Subreport as a template, and Initialize adds the action list
 * once the component is sited. The action list sets the designer's smart-panel target around each
 * ShowUI call. CreateWizard reads that target to choose the parameters panel or the home page, and
 * the target is then reset to the home page.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[ToolboxItem(false)]
	public sealed partial class SubreportDesigner : ReportItemDesigner, IWizardProvider
	{
		/// <summary>
		/// The cast yields null when the base item is not a Subreport; CopyReportItemProperties and
		/// the action list constructor both check for that.
		/// </summary>
		internal Subreport ReportItem { get => base.ReportItem as Subreport; }
		
		public override Glyph ControlGlyph
		{
			get
			{
				// The glyph is created on first access and cached, so every later read returns the
				// same instance.
				if (_controlGlyph == null)
				{
					_controlGlyph = new SubreportBodyGlyph(BehaviorService, this);
				}

				return _controlGlyph;
			}
		}

		public SubreportDesigner() : base()
		{
			// The shadow properties are registered here, before Initialize attaches a component.
			AddShadowProxies();
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// This needs component.Site to be non-null; the site name becomes the accessible name.
			AccessibleName = component.Site.Name;
			ActionLists.Add(new SubreportActionList(this));
		}

		private SmartPanelPage SmartPanelTarget { set { _smartPanelTarget = value; } }

		public Services.UI.DesignerActionUI.IWizardNavigator CreateWizard()
		{
			// The Parameters target yields the parameters panel. Any other value, including the
			// home page that the action list restores after each command, yields the home page
			// wizard.
			if (_smartPanelTarget == SmartPanelPage.Parameters)
				return SubreportWizard.BuildParametersSmartPanel(this);
			return SubreportWizard.CreateHomePageWizard(this); 
		}

		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			// The method returns unchanged when either this item or fromItem is not a Subreport.
			if (!(ReportItem is Subreport reportItem))
				return;

			var subreport = fromItem as Subreport;
			if (subreport == null)
				return;

			reportItem.KeepTogether = subreport.KeepTogether;
			reportItem.MergeTransactions = subreport.MergeTransactions;
			reportItem.SubstituteThemeOnSubreport = subreport.SubstituteThemeOnSubreport;
			reportItem.InheritStyleSheet = subreport.InheritStyleSheet;
			reportItem.ReportName = subreport.ReportName;
			// Parameters are added to the target's existing collection with AddRange rather than
			// assigned.
			reportItem.Parameters.AddRange(subreport.Parameters);
			reportItem.NoRows = subreport.NoRows;
			reportItem.PageName = subreport.PageName;
		}

		protected override bool IsApplicable(string propertyName)
		{
			// RepeatWith is reported as not applicable for subreports; every other name defers to
			// the base rule.
			if (propertyName == "RepeatWith")
				return false;

			return base.IsApplicable(propertyName);
		}

		public override Styles[] StyleProperties => StylesArray;

		private void AddShadowProxies()
		{
			// This instance only gives the property lambdas a typed template. Each entry gets a
			// localized description and display name, and all but PageName also get a category.
			var proxySubreport = new Subreport();
			AddProperty(proxySubreport, x => x.KeepTogether, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
			AddProperty(proxySubreport, x => x.NoRows, Categories.Data, new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows));
			AddProperty(proxySubreport, x => x.SubstituteThemeOnSubreport, CategoryAttribute.Default, new DescriptionAttribute(CommonResources.PropertySubstituteThemeOnSubreportDescription), new DisplayNameAttribute(CommonResources.PropertySubstituteThemeOnSubreport));
			AddProperty(proxySubreport, x => x.InheritStyleSheet, CategoryAttribute.Default, new DescriptionAttribute(CommonResources.PropertyInheritStyleSheetDescription), new DisplayNameAttribute(CommonResources.PropertyInheritStyleSheet));
			AddProperty(proxySubreport, x => x.PageName, new DescriptionAttribute(CommonResources.PropertyPageNameDescription), new DisplayNameAttribute(CommonResources.PropertyPageName));
		}

		/// <summary>
		/// These designer properties forward straight to the Subreport; the attribute arguments are
		/// resource keys for the display name and description.
		/// </summary>
		[ShadowPropertyAttribute("PropertyMergeTransactions", "PropertyMergeTransactionsDescription"), Category("Data")]
		internal bool MergeTransactions { get => ReportItem.MergeTransactions; set => ReportItem.MergeTransactions = value; }

		/// <summary>
		/// There is only a getter, so the collection is edited in place.
		/// </summary>
		[ShadowPropertyAttribute("PropertyParameters", "PropertyParametersDescription"), Category("Data")]
		internal ParameterCollection Parameters { get => ReportItem.Parameters; }

		[ShadowPropertyAttribute("PropertyReportName", "PropertyReportNameDescription", true)]
		internal string ReportName { get => ReportItem.ReportName; set => ReportItem.ReportName = value; }

		[ShadowPropertyAttribute("PropertyOverflowName", "PropertyOverflowNameDescription"), Category("Data")]
		[FplOnly]
		internal string OverflowName { get => ReportItem.OverflowName; set => ReportItem.OverflowName = value; }

		private sealed partial class SubreportBodyGlyph : ControlBodyGlyph
		{
			public SubreportBodyGlyph(BehaviorService behavior, SubreportDesigner designer)
				: base(behavior, designer, null)
			{
				_designer = designer;
			}

			private SubreportDesigner Designer
			{
				get { return _designer; }
			}

			public override void Paint(PaintEventArgs e)
			{
				// The paint order is fill, an optional border, the caption, and then the base
				// paint on top; the brush is disposed once the caption is drawn.
				using (Brush backgroundBrush = GetBackgroundBrush())
				{
					e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
					// The raised 3D border is drawn only when the item is not bound; boundDesigner
					// is not used here.
					if (!DesignerUtilities.IsBound(this, out ReportItemDesigner boundDesigner))
					{
						ControlPaint.DrawBorder3D(e.Graphics, e.ClipRectangle, Border3DStyle.RaisedOuter);
					}
					DrawCaption(e);
				}

				base.Paint(e);
			}

			internal void DrawCaption(PaintEventArgs e)
			{
				string caption = this.Designer.ReportItem.ReportName;
				using (Brush foregroundBrush = GetForegroundBrush())
				using (Font captionFont = GetCaptionFont())
				{
					// Passing the clip width lets long report names wrap within the item instead
					// of running past it.
					SizeF measureSize = e.Graphics.MeasureString(caption, captionFont, e.ClipRectangle.Width);
					// Integer halving centers the text: a clip of 0,0,200,41 gives Height/2 = 20,
					// so a 14-high caption gets vOffset 13, and an 80-wide caption gets hOffset
					// 100 - 40 = 60.
					float vOffset = e.ClipRectangle.Top + (e.ClipRectangle.Height / 2 - measureSize.Height / 2);
					float hOffset = e.ClipRectangle.Left + (e.ClipRectangle.Width / 2 - measureSize.Width / 2);
					var drawRect = new RectangleF(hOffset, vOffset, measureSize.Width, measureSize.Height);
					e.Graphics.DrawString(caption, captionFont, foregroundBrush, drawRect);
				}
			}

			private Brush GetBackgroundBrush()
			{
				Color backColor = Color.FromKnownColor(KnownColor.Control);
				return new SolidBrush(backColor);
			}

			private Brush GetForegroundBrush()
			{
				Color foreColor = Color.FromKnownColor(KnownColor.ControlText);
				return new SolidBrush(foreColor);
			}

			private Font GetCaptionFont()
			{
				// A new 8-point sans-serif font is built on each call, and DrawCaption disposes
				// it.
				return new Font(FontFamily.GenericSansSerif.Name, 8);
			}
		}

		private sealed partial class SubreportActionList : ComponentActionListBase2
		{
			public SubreportActionList(SubreportDesigner designer)
				: base(designer.Component)
			{

				this.designer = designer;
				// The item is cached once here; a designer whose item is not a Subreport makes the
				// constructor throw.
				subreport = designer.ReportItem;
				if (subreport == null)
					throw new ArgumentException("designer");
			}

			public override Actions.DesignerActionItemCollection GetSortedActionItems()
			{
				Actions.DesignerActionItemCollection list = new Actions.DesignerActionItemCollection();
				list.Add(new Actions.DesignerActionHeaderItem("Appearance"));
				list.Add(new Actions.DesignerActionHeaderItem("Data"));

				// Only descriptors that IsDesignerProperty accepts for Subreport become items.
				// Descriptors declared on SubreportDesigner target the designer; all others target
				// the Subreport itself.
				foreach (PropertyDescriptor element in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(element, typeof(Subreport)))
						list.Add(new Actions.DesignerActionPropertyItem(element,
							element.ComponentType == typeof(SubreportDesigner) ? designer : (IComponent)designer.ReportItem));
				}

				foreach (var element in designer.GetGeneralActionList(this))
					list.Add(element);
				// Command items are inferred after the property and general items are added.
				InferCommandItems(this, list);
				return list;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61466)]
			private CommandStatus OnInvokeSmartPanels(ICollection selection, out ICollection invokeResult)
			{
				// The command that triggered this call is read from the execution context.
				CommandID cmd = PeekExecutionContext() as CommandID;
				invokeResult = null;
				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				// IDs 397 and 28 select the home page and 61466 selects Parameters; any other ID
				// leaves the current target.
				if (cmd.ID == 397 || cmd.ID == 28)
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				else if (cmd.ID == 61466)
					designer.SmartPanelTarget = SmartPanelPage.Parameters;

				if (Component != null && Component.Site != null)
					(Component.Site.GetService(typeof(Services.UI.DesignerActionUIService)) as Services.UI.DesignerActionUIService)
						.ShowUI(Component); 

				// The target is reset after ShowUI, so later wizard requests outside this command
				// get the home page.
				designer.SmartPanelTarget = SmartPanelPage.HomePage;
				return CommandStatus.NoError;
			}
		}

		/// <summary>
		/// These are the style properties exposed through StyleProperties.
		/// </summary>
		private static readonly Styles[] StylesArray = {
			Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.Color, Styles.Font, Styles.Format,
			Styles.Padding, Styles.TextAlign, Styles.TextDecoration, Styles.VerticalAlign,
			Styles.Calendar, Styles.Direction, Styles.Language, Styles.NumeralLanguage, Styles.NumeralVariant,
			Styles.UnicodeBiDi, Styles.WritingMode
		};
	}
}
