/*
 * Design-time support for a subreport item on the report canvas. The designer wraps the Subreport
 * model and exposes chosen model properties to the property grid and smart panel, partly as shadow
 * proxies and partly as its own shadow properties. A nested glyph paints the item as a box filled
 * with the system control color, with the referenced report name centered inside. Initialize
 * registers the proxies and then attaches the action list. That list's command handler sets which
 * smart panel page CreateWizard builds, shows the designer action UI, and then resets the page to
 * HomePage.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using CommandID = System.ComponentModel.Design.CommandID;
using EditorBrowsableAttribute = System.ComponentModel.EditorBrowsableAttribute;
using EditorBrowsableState = System.ComponentModel.EditorBrowsableState;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed partial class SubreportDesigner : ReportItemDesigner, IWizardProvider
	{
		#region Properties

		/// <summary>
		/// Yields null when the base item is not a Subreport, which CopyReportItemProperties checks
		/// for.
		/// </summary>
		internal new Subreport ReportItem => base.ReportItem as Subreport;

		public override Glyph ControlGlyph
		{
			get
			{
				// Created lazily on first access; later reads return the same glyph instance.
				if (_controlGlyph == null)
				{
					_controlGlyph = new SubreportBodyGlyph(BehaviorService, this);
				}
				return _controlGlyph;
			}
		}

		#endregion Properties

		public SubreportDesigner()
		{
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The component must already be sited, because Site.Name is read without a null check.
			AccessibleName = component.Site.Name;
			AddShadowProxies(component);
			// base.Initialize must run first, since SubreportActionList's constructor reads
			// ReportItem and throws ArgumentException when it is null.
			ActionLists.Add(new SubreportActionList(this));
		}

		/// <summary>
		/// Write-only; CreateWizard reads the backing field directly.
		/// </summary>
		private SmartPanelPage SmartPanelTarget { set { _smartPanelTarget = value; } }

		public IWizardNavigator CreateWizard()
		{
			// Only the Parameters page gets the parameters smart panel; any other target value
			// builds the home page wizard.
			return _smartPanelTarget == SmartPanelPage.Parameters ? SubreportWizard.BuildParametersSmartPanel(this) : SubreportWizard.CreateHomePageWizard(this);

		}

		public override void CopyReportItemProperties(ReportItem reportItem)
		{
			var subreport = reportItem as Subreport;
			// Does nothing unless both this designer's item and the source are Subreports.
			if (ReportItem == null || subreport == null) return;
			ReportItem.KeepTogether = subreport.KeepTogether;
			ReportItem.MergeTransactions = subreport.MergeTransactions;
			ReportItem.SubstituteThemeOnSubreport = subreport.SubstituteThemeOnSubreport;

			ReportItem.InheritStyleSheet = subreport.InheritStyleSheet;
			ReportItem.ReportName = subreport.ReportName;
			ReportItem.Parameters.AddRange(subreport.Parameters);
			ReportItem.NoRows = subreport.NoRows;
			ReportItem.PageName = subreport.PageName;
		}

		protected override bool IsApplicable(string propertyName)
		{
			// Applicable to any property except RepeatWith.
			return propertyName != "RepeatWith" && base.IsApplicable(propertyName);
		}

		#region Shadow Properties

		private void AddShadowProxies(IComponent component)
		{
			Subreport subreport = (Subreport)component;
			// KeepTogether is offered only when the subreport is not in a dashboard report.
			if (!DesignerHelper.IsDashboardReport(subreport))
				AddProperty<Subreport, bool>(subreport, x => x.KeepTogether, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
			AddProperty<Subreport, ExpressionInfo>(subreport, x => x.NoRows, Categories.Data, new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows));
			AddProperty<Subreport, bool>(subreport, x => x.SubstituteThemeOnSubreport, CategoryAttribute.Default, new DescriptionAttribute(CommonResources.PropertySubstituteThemeOnSubreportDescription), new DisplayNameAttribute(CommonResources.PropertySubstituteThemeOnSubreport));
			AddProperty<Subreport, bool>(subreport, x => x.InheritStyleSheet, CategoryAttribute.Default, new DescriptionAttribute(CommonResources.PropertyInheritStyleSheetDescription), new DisplayNameAttribute(CommonResources.PropertyInheritStyleSheet));
			// Unlike the other proxies, PageName is registered without a category argument.
			AddProperty<Subreport, ExpressionInfo>(subreport, x => x.PageName, new DescriptionAttribute(CommonResources.PropertyPageNameDescription), new DisplayNameAttribute(CommonResources.PropertyPageName));
		}

		/// <summary>
		/// Declared on the designer rather than proxied; both accessors forward straight to the
		/// model, so edits apply immediately.
		/// </summary>
		[ShadowProperty("PropertyMergeTransactions", "PropertyMergeTransactionsDescription")]
		[Category("Data")]
		internal bool MergeTransactions
		{
			get { return ReportItem.MergeTransactions; }
			set { ReportItem.MergeTransactions = value; }
		}

		[ShadowProperty("PropertyParameters", "PropertyParametersDescription")]
		[Category("Data")]
		internal ParameterCollection Parameters => ReportItem.Parameters;

		[ShadowProperty("PropertyReportName", "PropertyReportNameDescription", true)]
		internal string ReportName
		{
			get { return ReportItem.ReportName; }
			set { ReportItem.ReportName = value; }
		}

		[ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
		[Category("Data")]
		[FplOnly]
		internal string OverflowName
		{
			get { return ReportItem.OverflowName; }
			set { ReportItem.OverflowName = value; }
		}
		#endregion  Shadow Properties

		#region Paint Operations

		/// <summary>
		/// Every designer instance returns the same static array, filled once by the static
		/// constructor.
		/// </summary>
		public override Design.Styles[] StyleProperties => StylesArray;

		static SubreportDesigner()
		{
			StylesArray = new Design.Styles[]
			{
				Design.Styles.BorderColor,
				Design.Styles.BorderStyle,
				Design.Styles.BorderWidth,
				Design.Styles.Color,
				Design.Styles.Font,
				Design.Styles.Format,
				Design.Styles.Padding,
				Design.Styles.TextAlign,
				Design.Styles.TextDecoration,
				Design.Styles.VerticalAlign,
				Design.Styles.Calendar,
				Design.Styles.Direction,
				Design.Styles.Language,
				Design.Styles.NumeralLanguage,
				Design.Styles.NumeralVariant,
				Design.Styles.UnicodeBiDi,
				Design.Styles.WritingMode
			};
		}

		private sealed partial class SubreportBodyGlyph : ControlBodyGlyph
		{
			public SubreportBodyGlyph(BehaviorService behaviorService, SubreportDesigner designer)
				: base(behaviorService, designer, null)
			{
				_designer = designer;
			}

			private SubreportDesigner Designer => _designer;

			/// <summary>
			/// The drawing order matters: background, then the optional border, then the caption,
			/// and base.Paint last so its output lands on top.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				using (var backgroundBrush = GetBackgroundBrush())
				{
					pe.Graphics.FillRectangle(backgroundBrush, pe.ClipRectangle);

					// The raised 3D border is drawn only when the item is not bound; the out value
					// is discarded.
					if (!DesignerHelper.IsBound(this, out _))
						ControlPaint.DrawBorder3D(pe.Graphics, pe.ClipRectangle, Border3DStyle.RaisedOuter);

					DrawCaption(pe);
				}
				base.Paint(pe);
			}

			internal void DrawCaption(PaintEventArgs pe)
			{
				string caption = Designer.ReportItem.ReportName;

				using (var foregroundBrush = GetForegroundBrush())
				using (var captionFont = GetCaptionFont())
				{
					// The clip width is passed as the wrap width, so a long report name wraps
					// instead of overflowing horizontally.
					SizeF measuredSize = pe.Graphics.MeasureString(caption, captionFont, pe.ClipRectangle.Width);
					// ClipRectangle.Height is an int, so Height / 2 uses integer division before
					// the float subtraction. For example, with Top 10, Height 41 and a text height
					// of 12, the result is 10 + (20 - 6) = 24.
					float centerY = pe.ClipRectangle.Top + (pe.ClipRectangle.Height / 2 - measuredSize.Height / 2);
					float centerX = pe.ClipRectangle.Left + (pe.ClipRectangle.Width / 2 - measuredSize.Width / 2);
					RectangleF textBounds = new RectangleF(centerX, centerY, measuredSize.Width,
						measuredSize.Height);
					pe.Graphics.DrawString(caption, captionFont, foregroundBrush, textBounds);
				}
			}

			/// <summary>
			/// Each call returns a new brush that the caller owns; Paint disposes it with a using
			/// block.
			/// </summary>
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
				// The Font(string, float) constructor measures the size in points, so this is an
				// 8-point sans-serif font.
				return new Font(FontFamily.GenericSansSerif.Name, 8);
			}
		}

		#endregion Paint Operations

		private sealed partial class SubreportActionList : ComponentActionList2
		{
			public SubreportActionList(SubreportDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;

				this.subreport = designer.ReportItem;
				// The only validation here: the designer's item must be a Subreport.
				if (this.subreport == null)
					throw new ArgumentException("designer");
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection();
				// The two section headers come first, ahead of any property items.
				items.Add(new ActionHeaderItem("Appearance"));
				items.Add(new ActionHeaderItem("Data"));

				foreach (PropertyDescriptor pd in designer.ShadowProperties.PropertyDescriptors)
				{
					// Only descriptors that count as designer properties for Subreport become
					// panel items.
					if (!ReportComponentDesigner.IsDesignerProperty(pd, typeof(Subreport))) continue;
					// Properties declared on SubreportDesigner bind to the designer; all others
					// bind to the Subreport model itself.
					items.Add(new PropertyActionItem(pd, pd.ComponentType == typeof(SubreportDesigner) ? designer : (IComponent)designer.ReportItem));
				}

				foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
					items.Add(item);

				InferCommandItems(this, items);
				return items;
			}

			/// <summary>
			/// One handler serves both command registrations, and the command ID from the execution
			/// context tells them apart.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61466)]
			private CommandStatus OnInvokeSmartPanels(ICollection inArgs, out ICollection outArgs)
			{
				CommandID ctx = PeekExecutionContext() as CommandID;
				outArgs = null;

				// With no designer or item, the handler returns early and leaves the current
				// target unchanged.
				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				// IDs 397 and 28 select the home page and 61466 selects parameters; any other ID
				// keeps the current target.
				if (ctx.ID == 397 || ctx.ID == 28)
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				else if (ctx.ID == 61466)
					designer.SmartPanelTarget = SmartPanelPage.Parameters;

				if (Component != null && Component.Site != null)
				{
					// The target is assigned before this call, so the UI shown here sees the page
					// chosen above.
					var designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					designerActionUIService.ShowUI(Component);
				}

				// The reset means any later CreateWizard call that is not routed through this
				// handler builds the home page.
				designer.SmartPanelTarget = SmartPanelPage.HomePage;
				// Every path returns NoError, including the early exit.
				return CommandStatus.NoError;
			}
		}
	}
}
