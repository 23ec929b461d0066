/*
 * Supplies design-time support for a subreport report item: it registers shadow properties and
 * proxies that forward to the underlying Subreport model, paints the item on the design surface,
 * and offers a smart panel action list. The action list's command handler sets a private target
 * page on the designer, asks the DesignerActionUIService to show the UI, then resets the target to
 * the home page. CreateWizard reads that target, so it returns the parameters panel only when
 * called while the target is set to Parameters. Painting is done by a nested glyph that fills the
 * bounds, outlines unbound items and centers the report name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

using ControlBodyGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ControlBodyGlyph;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[ToolboxItem(false)]
	public sealed class SubreportDesigner : ReportItemDesigner, IWizardProvider
	{
		#region Static variables

		/// <summary>
		/// Array of style properties for the subreport item.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[]
		{
		   Styles.BorderColor,Styles.BorderStyle,Styles.BorderWidth,Styles.Color,Styles.Font,
			Styles.Format,Styles.Padding,Styles.TextAlign,Styles.TextDecoration,Styles.VerticalAlign,
			Styles.Calendar, Styles.Direction, Styles.Language, Styles.NumeralLanguage, Styles.NumeralVariant,
			Styles.UnicodeBiDi, Styles.WritingMode
		};

		#endregion

		#region Properties

		/// <summary>
		/// Uses an "as" cast, so this is null when the designed item is not a Subreport; the shadow
		/// properties below dereference it without a check.
		/// </summary>
		internal GrapeCity.ActiveReports.PageReportModel.Subreport ReportItem
		{
			get
			{
				return base.ReportItem as GrapeCity.ActiveReports.PageReportModel.Subreport;
			}
		}

		public override Glyph ControlGlyph
		{
			get
			{
				// The glyph is created on first access and then reused, so BehaviorService must be
				// usable by the time this is first read.
				if (_controlGlyph == null)
				{
					_controlGlyph = new SubreportBodyGlyph(BehaviorService, this);
				}
				return _controlGlyph;
			}
		}

		#endregion

		#region Constructors

		public SubreportDesigner()
			: base()
		{
			// Runs in the constructor, before Initialize attaches a component.
			AddShadowProxies();
		}

		#endregion

		#region Methods

		#region Overriden Methods

		/// <summary>
		/// Initializes the component.
		/// </summary>
		/// <param name="component">The subreport to be designed.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			// Reads Site.Name directly, so Initialize expects a sited component and throws on an
			// unsited one.
			AccessibleName = component.Site.Name;
			// SubreportActionList reads ReportItem in its constructor and throws when it is null,
			// so this comes after base.Initialize.
			ActionLists.Add(new SubreportActionList(this));
		}

		public IWizardNavigator CreateWizard()
		{
			// The target is Parameters only while OnInvokeSmartPanels is handling command 61466;
			// at any other time the home page wizard is built.
			if (_smartPanelTarget == SmartPanelPage.Parameters)
			{
				return SubreportWizard.BuildParametersSmartPanel(this);
			}
			return SubreportWizard.CreateHomePageWizard(this);
		}

		/// <summary>
		/// Copies all the properties of a subreport.
		/// </summary>
		/// <param name="fromItem">The subreport from which to copy.</param>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			var r = fromItem as GrapeCity.ActiveReports.PageReportModel.Subreport;
			// Nothing is copied unless both this designer's item and the source are Subreports.
			if (ReportItem == null || r == null)
				return;

			ReportItem.KeepTogether = r.KeepTogether;
			ReportItem.MergeTransactions = r.MergeTransactions;
			ReportItem.SubstituteThemeOnSubreport = r.SubstituteThemeOnSubreport;
			ReportItem.InheritStyleSheet = r.InheritStyleSheet;
			ReportItem.ReportName = r.ReportName;
			// Parameters are appended with AddRange; the target's existing entries are not cleared
			// first.
			ReportItem.Parameters.AddRange(r.Parameters);
			ReportItem.NoRows = r.NoRows;
			ReportItem.PageName = r.PageName;
		}

		protected override bool IsApplicable(string propertyName)
		{
			// RepeatWith is reported as not applicable to subreports; every other name is decided
			// by the base class.
			if (propertyName == "RepeatWith")
				return false;
			return base.IsApplicable(propertyName);
		}

		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		#endregion

		#endregion

		#region Shadows

		/// <summary>
		/// Starts at HomePage and returns to it at the end of each smart panel command.
		/// </summary>
		private SmartPanelPage _smartPanelTarget = SmartPanelPage.HomePage;

		/// <summary>
		/// Write-only; only CreateWizard reads the backing field.
		/// </summary>
		private SmartPanelPage SmartPanelTarget
		{
			set { _smartPanelTarget = value; }
		}

		private enum SmartPanelPage
		{
			HomePage,
			Parameters,
		}

		/// <summary>
		/// These shadow properties forward straight to the model item and keep no state of their
		/// own.
		/// </summary>
		[ShadowProperty("PropertyMergeTransactions", "PropertyMergeTransactionsDescription"),
		Category("Data")]
		internal bool MergeTransactions
		{
			get { return ReportItem.MergeTransactions; }
			set { ReportItem.MergeTransactions = value; }
		}

		[ShadowProperty("PropertyParameters", "PropertyParametersDescription"),
		Category("Data")]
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

		/// <summary>
		/// Adds shadow proxies for the subreport report item properties.
		/// </summary>
		private void AddShadowProxies()
		{
			// A fresh Subreport is passed only alongside the selector lambdas; it is not kept by
			// this method.
			var subreport = new GrapeCity.ActiveReports.PageReportModel.Subreport();
			AddProperty(subreport, x => x.KeepTogether, Categories.Layout, new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
			AddProperty(subreport, x => x.NoRows, Categories.Data, new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows));
			AddProperty(subreport, x => x.SubstituteThemeOnSubreport, CategoryAttribute.Default, new DescriptionAttribute(CommonResources.PropertySubstituteThemeOnSubreportDescription), new DisplayNameAttribute(CommonResources.PropertySubstituteThemeOnSubreport));
			AddProperty(subreport, x => x.InheritStyleSheet, CategoryAttribute.Default, new DescriptionAttribute(CommonResources.PropertyInheritStyleSheetDescription), new DisplayNameAttribute(CommonResources.PropertyInheritStyleSheet));
			// Unlike the other four, PageName is added without a category argument.
			AddProperty(subreport, x => x.PageName, new DescriptionAttribute(CommonResources.PropertyPageNameDescription), new DisplayNameAttribute(CommonResources.PropertyPageName));
		}
		#endregion Shadows

		private SubreportBodyGlyph _controlGlyph;

		private sealed class SubreportBodyGlyph : ControlBodyGlyph
		{
            private readonly SubreportDesigner _designer;

            public SubreportBodyGlyph(BehaviorService a, SubreportDesigner b)
                : base(a, b, null)
			{
                _designer = b;
            }

            private SubreportDesigner Designer
            {
                get { return _designer; }
            }

			public override void Paint(PaintEventArgs a)
			{
				using (Brush backgroundBrush = GetBackgroundBrush())
				{
					a.Graphics.FillRectangle(backgroundBrush, a.ClipRectangle);
                    ReportItemDesigner boundDesigner;
                    // Only unbound items get the raised 3D border; it is drawn after the fill and
                    // before the caption so the caption stays on top.
                    if (!ReportDesignHelpers.IsBound(this, out boundDesigner))
                        ControlPaint.DrawBorder3D(a.Graphics, a.ClipRectangle,
                            Border3DStyle.RaisedOuter);
					DrawCaption(a);
				}
				// The base glyph paints last, over the background, border and caption.
				base.Paint(a);
			}

			/// <summary>
			/// Draws the report item caption.
			/// </summary>
			/// <param name="a">System.Windows.Forms.PaintEventArgs</param>
			internal void DrawCaption(PaintEventArgs a)
			{
				string caption = this.Designer.ReportItem.ReportName;

				using (Brush foregroundBrush = GetForegroundBrush())
				{
					using (Font captionFont = GetCaptionFont())
					{
						// The measure is limited to the clip width, so a long report name wraps
						// instead of running past the item.
						SizeF captionSize = a.Graphics.MeasureString(caption, captionFont, a.ClipRectangle.Width);

						// Height / 2 is integer division on the clip rectangle: for a clip height
						// of 41 and a caption height of 12, top is Top + 20 - 6 = Top + 14.
						float top = a.ClipRectangle.Top + ((a.ClipRectangle.Height / 2) - (captionSize.Height / 2));
						float left = a.ClipRectangle.Left + ((a.ClipRectangle.Width / 2) - (captionSize.Width / 2));

						var captionRec = new RectangleF(left, top, captionSize.Width, captionSize.Height);
						a.Graphics.DrawString(caption, captionFont, foregroundBrush, captionRec);
					}
				}
			}

			/// <summary>
			/// Retrieves the background styled brush.
			/// </summary>
			private Brush GetBackgroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.Control));
			}

			/// <summary>
			/// Retrieves the foreground styled brush.
			/// </summary>
			private Brush GetForegroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.ControlText));
			}

			private Font GetCaptionFont()
			{
				// A new 8-point font is built on each paint; DrawCaption disposes it.
				return new Font(FontFamily.GenericSansSerif.Name, 8);
			}
		}

		private sealed class SubreportActionList : GrapeCity.ActiveReports.Design.Win.Internal.TextFormattingDesigner
		{
			private GrapeCity.ActiveReports.PageReportModel.Subreport subreport;
			private readonly SubreportDesigner designer;

			public SubreportActionList(SubreportDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
				subreport = designer.ReportItem;

				// Thrown when the designer's item is not a Subreport.
				if (subreport == null)
					throw new ArgumentException("designer");
			}

			/// <summary>
			/// Gets the sorted and filtered action items from ShadowProperties.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// Order of items: Appearance header, Data header, filtered shadow properties,
				// general actions, then inferred commands.
				var items = new DesignerActionItemCollection();

				// Property header
				items.Add(new DesignerActionHeaderItem(@"Appearance"));

				// Shadow properties
				items.Add(new DesignerActionHeaderItem(@"Data"));
				foreach (PropertyDescriptor desc in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(desc, typeof(GrapeCity.ActiveReports.PageReportModel.Subreport)))
					{
						// Descriptors declared on SubreportDesigner are bound to the designer,
						// which owns those shadow properties; all others are bound to the
						// Subreport model item.
						items.Add(new DesignerActionPropertyItem(desc, desc.ComponentType == typeof(SubreportDesigner) ? designer : (IComponent)designer.ReportItem));
					}
				}

				foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
				{
					items.Add(item);
				}
				InferCommandItems(this, items);
				return items;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397),
			UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61466)]
			private CommandStatus OnInvokeSmartPanels(ICollection inArgs, out ICollection outArgs)
			{
                // The command ID comes from the execution context and is dereferenced below
                // without a null check.
                var cmdID = PeekExecutionContext() as System.ComponentModel.Design.CommandID;
                outArgs = null;
				// Without a designer or a Subreport item the command succeeds but shows no UI.
				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				// IDs 397 and 28 select the home page and 61466 selects the parameters page; any
				// other ID leaves the current target unchanged.
				if ((cmdID.ID == 397) || (cmdID.ID == 28))
				{
					designer.SmartPanelTarget = SubreportDesigner.SmartPanelPage.HomePage;
				}
				else if (cmdID.ID == 61466)
				{
					designer.SmartPanelTarget = SubreportDesigner.SmartPanelPage.Parameters;
				}

				// The UI service is cast with "as", so if it is not registered the cast yields
				// null and ShowUI is called on null.
				if (Component != null && Component.Site != null)
				{
                    (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService).ShowUI(Component);
				}
				// Resets the target after ShowUI so that later wizard requests made outside this
				// command open the home page.
				designer.SmartPanelTarget = SubreportDesigner.SmartPanelPage.HomePage;

				return CommandStatus.NoError;
			}
		}
	}
}
