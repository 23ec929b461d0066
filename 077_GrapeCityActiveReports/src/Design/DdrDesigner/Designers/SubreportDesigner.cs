/*
 * Provides design-time support for a subreport report item. The designer exposes chosen subreport
 * properties as shadow or proxy properties, paints a placeholder body showing the referenced
 * report name, and attaches a smart panel action list. Initialize sets these up; it needs a sited
 * component. The action list's command handler sets SmartPanelTarget and then shows the designer
 * action UI. CreateWizard builds either the home page wizard or the parameters wizard from that
 * target, and the handler resets the target to the home page once ShowUI returns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class SubreportDesigner : ReportItemDesigner, IWizardProvider
	{
		#region members
		/// <summary>
		/// Style properties offered for a subreport, returned by StyleProperties. The array is
		/// static, so every designer instance shares it.
		/// </summary>
		private static readonly Styles[] StylesArray = new[] {
			Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.Color, Styles.Font, Styles.Format,
			Styles.Padding, Styles.TextAlign, Styles.TextDecoration, Styles.VerticalAlign, Styles.Calendar,
			Styles.Direction, Styles.Language, Styles.NumeralLanguage, Styles.NumeralVariant, Styles.UnicodeBiDi,
			Styles.WritingMode
		};
		private SubreportBodyGlyph _controlGlyph;
		#endregion

		#region properties
		internal Subreport ReportItem => base.ReportItem as Subreport;
		#endregion

		#region Designer

		public override Glyph ControlGlyph
		{
			get
			{
				// The glyph is created on first access and the same instance is returned
				// afterwards.
				return _controlGlyph ??= new SubreportBodyGlyph(BehaviorService, this);
			}
		}
		#endregion

		public SubreportDesigner()
		{
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Reads the site name directly, so a component without a Site throws a
			// NullReferenceException here.
			AccessibleName = component.Site.Name;
			AddShadowProxies(component);
			// The action list constructor throws ArgumentException if this designer's ReportItem
			// is not a Subreport.
			ActionLists.Add(new SubreportActionList(this));
		}

		#region shadow properties
		[ShadowProperty("PropertyMergeTransactions", "PropertyMergeTransactionsDescription"), Category("Data")]
		internal bool MergeTransactions
		{
			get { return ReportItem.MergeTransactions; }
			set { ReportItem.MergeTransactions = value; }
		}

		[ShadowProperty("PropertyParameters", "PropertyParametersDescription"), Category("Data")]
		internal ParameterCollection Parameters => ReportItem.Parameters;

		[ShadowProperty("PropertyReportName", "PropertyReportNameDescription", true)]
		internal string ReportName
		{
			get { return ReportItem.ReportName; }
			set { ReportItem.ReportName = value; }
		}

		[ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription"), Category("Data"), FplOnly]
		internal string OverflowName
		{
			get { return ReportItem.OverflowName; }
			set { ReportItem.OverflowName = value; }
		}

		#endregion


		#region Wizard

		private void AddShadowProxies(IComponent component)
		{
			var report = (Subreport)component;
			// KeepTogether is proxied only for non-dashboard reports; the remaining four
			// properties are added in every case.
			if (!DesignerHelpers.IsDashboardReport(report))
				AddProperty(report, x => x.KeepTogether, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
			AddProperty(report, x => x.NoRows, Categories.Data, new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows));
			AddProperty(report, x => x.SubstituteThemeOnSubreport, CategoryAttribute.Default, new DescriptionAttribute(CommonResources.PropertySubstituteThemeOnSubreportDescription), new DisplayNameAttribute(CommonResources.PropertySubstituteThemeOnSubreport));
			AddProperty(report, x => x.InheritStyleSheet, CategoryAttribute.Default, new DescriptionAttribute(CommonResources.PropertyInheritStyleSheetDescription), new DisplayNameAttribute(CommonResources.PropertyInheritStyleSheet));
			AddProperty(report, x => x.PageName, new DescriptionAttribute(CommonResources.PropertyPageNameDescription), new DisplayNameAttribute(CommonResources.PropertyPageName));
		}

		private enum SmartPanelPage
		{
			HomePage,
			Parameters
		};

		private SmartPanelPage SmartPanelTarget { get; set; }

		public IWizardNavigator CreateWizard()
		{
			// Any target other than Parameters, including the default HomePage value, yields the
			// home page wizard.
			return SmartPanelTarget == SmartPanelPage.Parameters ? SubreportWizard.BuildParametersSmartPanel(this) : SubreportWizard.CreateHomePageWizard(this);
		}

		#endregion

		public override void CopyReportItemProperties(ReportItem rpt)
		{
			var subReport = rpt as Subreport;
			// Copies nothing when the source is not a Subreport or this designer has no Subreport
			// item.
			if (ReportItem == null || subReport == null)
				return;
			ReportItem.KeepTogether = subReport.KeepTogether;
			ReportItem.MergeTransactions = subReport.MergeTransactions;
			ReportItem.SubstituteThemeOnSubreport = subReport.SubstituteThemeOnSubreport;
			ReportItem.InheritStyleSheet = subReport.InheritStyleSheet;
			ReportItem.ReportName = subReport.ReportName;
			// Parameters are appended with AddRange rather than replaced, so parameters already on
			// this item are kept.
			ReportItem.Parameters.AddRange(subReport.Parameters);
			ReportItem.NoRows = subReport.NoRows;
			ReportItem.PageName = subReport.PageName;
		}

		protected override bool IsApplicable(string propertyName)
		{
			// RepeatWith is always hidden for subreports; every other name defers to the base
			// rule.
			return propertyName != "RepeatWith" && base.IsApplicable(propertyName);
		}

		public override Styles[] StyleProperties => StylesArray;

		#region subreport body glyph

		private sealed class SubreportBodyGlyph : ControlBodyGlyph
		{
			private readonly SubreportDesigner _designer;

			public SubreportBodyGlyph(BehaviorService behaviorService, SubreportDesigner designer) : base(behaviorService, designer, null)
			{
				_designer = designer;
			}

			private SubreportDesigner Designer => _designer;

			/// <summary>
			/// Fills the clip area with the system Control colour. The raised 3D border is drawn
			/// only when IsBound reports false. The caption follows, and base painting is drawn
			/// last, on top.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				using (Brush brush = GetBackgroundBrush())
				{
					pe.Graphics.FillRectangle(brush, pe.ClipRectangle);
					if (!DesignerHelpers.IsBound(this, out ReportItemDesigner _))
						ControlPaint.DrawBorder3D(pe.Graphics, pe.ClipRectangle, Border3DStyle.RaisedOuter);
					DrawCaption(pe);
				}

				base.Paint(pe);
			}

			internal void DrawCaption(PaintEventArgs e)
			{
				var text = Designer.ReportItem.ReportName;
				using (Brush textBrush = GetForegroundBrush())
				using (Font textFont = GetCaptionFont())
				{
					// Passing the clip width lets long report names wrap within the glyph instead
					// of overflowing sideways.
					var textSize = e.Graphics.MeasureString(text, textFont, e.ClipRectangle.Width);

					// Centres the text vertically. Height / 2 is integer division: Top 10, Height
					// 41, text height 12 gives 10 + (20 - 6) = 24.
					var y = e.ClipRectangle.Top + (e.ClipRectangle.Height / 2 - textSize.Height / 2);
					var x = e.ClipRectangle.Left + (e.ClipRectangle.Width / 2 - textSize.Width / 2);

					var textLocation = new RectangleF(x, y, textSize.Width, textSize.Height);
					e.Graphics.DrawString(text, textFont, textBrush, textLocation);
				}
			}

			private Brush GetBackgroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.Control));
			}

			private Brush GetForegroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.ControlText));
			}

			private Font GetCaptionFont()
			{
				// Returns a new 8-point generic sans-serif font on each call; DrawCaption disposes
				// it through its using block.
				return new Font(FontFamily.GenericSansSerif.Name, 8);
			}
		}

		#endregion

		#region subreport actionlists

		private sealed class SubreportActionList : FontCommandDesigner
		{
			public SubreportActionList(SubreportDesigner designer) : base(designer.Component)
			{
				this.designer = designer;
				subreport = designer.ReportItem;
				// The argument name is passed as the exception message, not as ParamName.
				if (subreport == null)
					throw new ArgumentException("designer");
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var actionItems = new DesignerActionItemCollection();
				// Category headers go in first so the property items added below fall under them.
				actionItems.Add(new ActionCategoryItem("Appearance"));
				actionItems.Add(new ActionCategoryItem("Data"));

				foreach (PropertyDescriptor pd in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(pd, typeof(Subreport)))
						actionItems.Add(new PropertyActionItem(pd, pd.ComponentType == typeof(SubreportDesigner)
							? (IComponent)designer : designer.ReportItem));
				}

				foreach (var item in designer.GetGeneralActionList(this))
				{
					actionItems.Add(item);
				}
				// Command-based items are appended last, after the property items and general
				// actions.
				InferCommandItems(this, actionItems);
				return actionItems;
			}

			/// <summary>
			/// Two command IDs route to this handler. The CommandID read from the execution context
			/// decides which smart panel page opens.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61466)]
			private CommandStatus OnInvokeSmartPanels(ICollection input, out ICollection output)
			{
				var context = PeekExecutionContext() as CommandID;
				output = null;
				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;
				// IDs 397 and 28 select the home page and 61466 selects parameters. Any other ID
				// leaves the current target unchanged.
				if (context.ID == 397 || context.ID == 28)
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				else if (context.ID == 61466)
					designer.SmartPanelTarget = SmartPanelPage.Parameters;
				// The UI is shown only when the component is sited, because the action UI service
				// comes from the site.
				if (Component != null && Component.Site != null)
					(Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService).ShowUI(Component);
				// Resetting to HomePage after ShowUI means later wizard requests that do not pass
				// through this command open the home page.
				designer.SmartPanelTarget = SmartPanelPage.HomePage;
				return CommandStatus.NoError;
			}

			private Subreport subreport;
			private readonly SubreportDesigner designer;
		}

		#endregion
	}
}
