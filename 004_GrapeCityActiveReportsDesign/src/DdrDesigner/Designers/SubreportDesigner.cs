/*
 * Supplies the design-time behaviour of a subreport report item: extra properties for the
 * Properties window and smart panel, the smart-panel action list, the choice of wizard page,
 * copying settings between subreports, and painting the item's body. Initialize registers the
 * shadow proxy properties, then adds SubreportActionList, which later lists those properties when
 * it builds its items. The smart-panel command handler stores a target page in the designer's
 * _smartPanelTarget before asking DesignerActionUIService to show the UI, and resets it to
 * HomePage afterwards. CreateWizard reads that field to choose between the parameters panel and
 * the home-page wizard.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.SvcgDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.SectionReportModel.Utility;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	///  Designer for the subreport control
	/// </summary>
	[ToolboxItem(false), System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class SubreportDesigner : ReportItemDesigner, DesignerActionUI.IWizardProvider
	{
		#region Private Members
		/// <summary>
		/// Created on the first read of ControlGlyph and reused after that, so every caller gets
		/// the same glyph instance.
		/// </summary>
		private SubreportBodyGlyph _controlGlyph;
		/// <summary>
		/// Page that CreateWizard builds; it starts as HomePage because that is the enum's first
		/// member and so its default value.
		/// </summary>
		private SmartPanelPage _smartPanelTarget;

		/// <summary>
		/// Style properties this item exposes; StyleProperties returns this one shared static array
		/// itself, not a copy.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[]
		{
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth,
			Styles.Color,
			Styles.Font,
			Styles.Format,
			Styles.Padding,
			Styles.TextAlign,
			Styles.TextDecoration,
			Styles.VerticalAlign,
			Styles.Calendar,
			Styles.Direction,
			Styles.Language,
			Styles.NumeralLanguage,
			Styles.NumeralVariant,
			Styles.UnicodeBiDi,
			Styles.WritingMode
		};

		/// <summary>
		/// HomePage is listed first, so it is the value an unassigned field of this type holds.
		/// </summary>
		private enum SmartPanelPage
		{
			HomePage,
			Parameters
		}
		#endregion
		#region Public Members and methods
		/// <summary>
		/// Gets <see cref="Subreport"/> control associated with the designer
		/// </summary>
		internal Subreport ReportItem => base.ReportItem as Subreport;

		/// <summary>
		/// Gets the glyph which can show the name of the report in the subreport
		/// </summary>
		public override GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph ControlGlyph
		{
			get
			{
				// Creation needs BehaviorService, so it waits until the glyph is first asked for.
				if(_controlGlyph == null)
					_controlGlyph = new SubreportBodyGlyph(BehaviorService, this);
				return _controlGlyph;
			}
		}

		/// <summary>
		/// Initialize a new instance of the <see cref="SubreportDesigner"/> class.
		/// </summary>
		public SubreportDesigner() { }
		#endregion

		#region Protected Methods
		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The IComponent to associate with the designer.</param>
		public override void Initialize(IComponent component)
		{
			// Base initialization runs first so that the component is associated with the designer
			// before it is used below.
			base.Initialize(component);
			// Reads the site name directly, so the component must already be sited.
			AccessibleName = component.Site.Name;
			// Registers the extra properties in ShadowProperties; GetSortedActionItems enumerates
			// them when the smart panel is built.
			AddShadowProxies(component);
			ActionLists.Add(new SubreportActionList(this));
		}
		#endregion
		#region ActionList
		private sealed class SubreportActionList : TextFormatCommandsBase
		{
			#region Members
			/// <summary>
			/// Command ids compared in OnInvokeSmartPanels: AutoFormat and Wizard both open the
			/// home page, and Parameters opens the parameters panel.
			/// </summary>
			private const int AutoFormatCommandId = 397;
			private const int WizardCommandId = 28;
			private const int ParametersCommandId = 61466;

			private Subreport subreport;
			private readonly SubreportDesigner designer;
			#endregion
			#region Constructor

			/// <summary>
			/// Fails with ArgumentException when the designer's item is not a Subreport, so the
			/// subreport field is never null after construction.
			/// </summary>
			public SubreportActionList(SubreportDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
				this.subreport = designer.ReportItem;
				if(subreport == null)
					throw new ArgumentException("designer");
			}
			#endregion

			/// <summary>
			/// Builds the panel in a fixed order: the Appearance and Data headers, one item per
			/// shadow property that passes IsDesignerProperty for Subreport, the designer's general
			/// items, and finally inferred command items.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				items.Add(new PlainActionItem("Appearance"));
				items.Add(new PlainActionItem("Data"));
				foreach (PropertyDescriptor descriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (!ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(Subreport)))
						continue;
					// A property declared on SubreportDesigner, such as ReportName or
					// MergeTransactions, has to be read through the designer; every other
					// descriptor is bound to the Subreport itself.
					IComponent owner = descriptor.ComponentType == typeof(SubreportDesigner)
						? (IComponent)designer
						: designer.ReportItem;
					items.Add(new PropertyDescriptorActionItem(descriptor, owner));
				}
				foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
				{
					items.Add(item);
				}
				InferCommandItems(this, items);
				return items;
			}

			#region Internal Methods and Handlers for Smart Panels

			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", AutoFormatCommandId)]
			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", ParametersCommandId)]
			private CommandStatus OnInvokeSmartPanels(ICollection paramsIn, out ICollection paramsOut)
			{
				// The command id that triggered this handler is taken from the execution context,
				// so one method can serve several commands.
				System.ComponentModel.Design.CommandID id = PeekExecutionContext() as System.ComponentModel.Design.CommandID;
				paramsOut = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				// Any id that matches none of these leaves the target page unchanged.
				if (id.ID == AutoFormatCommandId || id.ID == WizardCommandId)
					designer._smartPanelTarget = SmartPanelPage.HomePage;
				else if (id.ID == ParametersCommandId)
					designer._smartPanelTarget = SmartPanelPage.Parameters;

				// ShowUI is called only when the component is sited, because the UI service is
				// looked up through the site.
				if(Component != null && Component.Site != null)
				{
					((DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService))).ShowUI(Component);
				}

				// Restores the default after ShowUI returns, so a later display of the panel opens
				// the home page unless a command chooses otherwise.
				designer._smartPanelTarget = SmartPanelPage.HomePage;
				return CommandStatus.NoError;
			}
			#endregion
		}
		#endregion
		#region Wizard support methods and handlers

		private SmartPanelPage SmartPanelTarget
		{
			set { _smartPanelTarget = value; }
		}

		/// <summary>
		/// Returns the parameters panel only while _smartPanelTarget is Parameters; in every other
		/// case it returns the home-page wizard.
		/// </summary>
		public DesignerActionUI.IWizardNavigator CreateWizard()
		{
			if(_smartPanelTarget == SmartPanelPage.Parameters)
				return SubreportWizard.BuildParametersSmartPanel(this);
			return SubreportWizard.CreateHomePageWizard(this);
		}
		#endregion
		#region IReportDesigner methods and accessor methods
		/// <summary>
		/// Copies certain properties from another <see cref="ReportItem"/> onto this one.
		/// </summary>
		/// <param name="fromItem">
		/// The <see cref="ReportItem"/> from which to copy report item specific properties.
		/// </param>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			// Does nothing if either the source or this designer's item is not a Subreport.
			Subreport fromSubreport = fromItem as Subreport;
			if(ReportItem == null || fromSubreport == null)
				return;

			ReportItem.KeepTogether = fromSubreport.KeepTogether;
			ReportItem.MergeTransactions = fromSubreport.MergeTransactions;
			ReportItem.SubstituteThemeOnSubreport = fromSubreport.SubstituteThemeOnSubreport;
			ReportItem.InheritStyleSheet = fromSubreport.InheritStyleSheet;
			ReportItem.ReportName = fromSubreport.ReportName;
			// Adds the source's parameters to this item's collection; nothing here clears the
			// existing entries first.
			ReportItem.Parameters.AddRange(fromSubreport.Parameters);
			ReportItem.NoRows = fromSubreport.NoRows;
			ReportItem.PageName = fromSubreport.PageName;
		}

		/// <summary>
		/// Gets whether the property shown in the Properties Window should be avbailable at design time
		/// for this type of control.
		/// </summary>
		/// <param name="propertyName">The name of the property to check.</param>
		/// <returns><c>True</c> if the property is applicable for this type of control, otherwise <c>False</c>.</returns>
		protected override bool IsApplicable(string propertyName)
		{
			// RepeatWith is always hidden for subreports; every other name is left to the base
			// rule.
			if (propertyName == "RepeatWith")
				return false;
			return base.IsApplicable(propertyName);
		}

		/// <summary>
		/// Gets the designer Styles for this report.
		/// </summary>
		public override Styles[] StyleProperties => StylesArray;
		#endregion

		#region Report Item Proxies

		/// <summary>
		/// Registers proxied Subreport properties with their display names and descriptions taken
		/// from resources. KeepTogether is skipped for dashboard reports, and all the other
		/// properties are added in every case.
		/// </summary>
		private void AddShadowProxies(IComponent component)
		{
			var subreport = (Subreport)component;

			// if the subreport is part of a Dashboard report, don't add certain properties.
			if(!DesignerUtilities.IsDashboardReport(subreport))
			{
				this.AddProperty<Subreport, bool>(subreport, x => x.KeepTogether, Categories.Layout,
					new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyKeepTogetherDescription),
					new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyKeepTogether));
			}
			this.AddProperty<Subreport, ExpressionInfo>(subreport, x => x.NoRows, Categories.Data,
				new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyNoRowsDescription),
				new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyNoRows));
			this.AddProperty<Subreport, bool>(subreport, x => x.SubstituteThemeOnSubreport, CategoryAttribute.Default,
				new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertySubstituteThemeOnSubreportDescription),
				new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertySubstituteThemeOnSubreport));
			this.AddProperty<Subreport, bool>(subreport, x => x.InheritStyleSheet, CategoryAttribute.Default,
				new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyInheritStyleSheetDescription),
				new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyInheritStyleSheet));
			// Unlike the other properties here, this one is registered without a category.
			this.AddProperty<Subreport, ExpressionInfo>(subreport, x => x.PageName,
				new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPageNameDescription),
				new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPageName));
		}

		/// <summary>
		/// Gets or sets whether transactions in subreport should be merged with ones
		/// of the main report.
		/// </summary>
		[ShadowProperty("PropertyMergeTransactions",
			"PropertyMergeTransactionsDescription")]
		[Category("Data")]
		internal bool MergeTransactions
		{
			// Like the properties below, this forwards straight to the Subreport; the
			// ShadowProperty attribute gives the resource keys for its display name and
			// description.
			get => ReportItem.MergeTransactions;
			set => ReportItem.MergeTransactions = value;
		}

		/// <summary>
		/// Gets the parameters of the subreport. 
		/// </summary>
		[ShadowProperty("PropertyParameters", "PropertyParametersDescription")]
		[Category("Data")]
		internal ParameterCollection Parameters => ReportItem.Parameters;

		/// <summary>
		/// Gets or sets the name of the report the subreport shows.
		/// </summary>
		[ShadowProperty("PropertyReportName",
			"PropertyReportNameDescription", true)]
		internal string ReportName
		{
			get => ReportItem.ReportName;
			set => ReportItem.ReportName = value;
		}

		/// <summary>
		/// Gets or sets the name of the overflow report of the subreport.
		/// </summary>
		[ShadowProperty("PropertyOverflowName",
			"PropertyOverflowNameDescription")]
		[Category("Data")]
		[FplOnly]
		internal string OverflowName
		{
			get => ReportItem.OverflowName;
			set => ReportItem.OverflowName = value;
		}
		#endregion
		#region Painting

		private sealed class SubreportBodyGlyph : ControlBodyGlyph
		{
			private readonly SubreportDesigner _designer;
			public SubreportBodyGlyph(BehaviorService behaviorService, SubreportDesigner designer)
				: base(behaviorService, designer, null)
			{
				_designer = designer;
			}
			private SubreportDesigner Designer => _designer;

			/// <summary>
			/// Painting order: control-coloured background, a raised 3D border only when the item
			/// is not bound, the centred caption, and then the base glyph painting on top.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				using(Brush brush = GetBackgroundBrush())
				{
					pe.Graphics.FillRectangle(brush, pe.ClipRectangle);
					// unbound subreport should have border
					if (!DesignerUtilities.IsBound(this, out ReportItemDesigner boundDesigner))
						ControlPaint.DrawBorder3D(pe.Graphics, pe.ClipRectangle, Border3DStyle.RaisedOuter);
					DrawCaption(pe);
				}
				base.Paint(pe);
			}

			internal void DrawCaption(PaintEventArgs pe)
			{
				// The caption is the subreport's ReportName, so the glyph shows which report the
				// item points to.
				var caption = Designer.ReportItem.ReportName;
				using(Brush brush = GetForegroundBrush())
				{
					using(Font font = GetCaptionFont())
					{
						// Measuring with the clip width as the limit wraps a long name to fit
						// inside the item.
						SizeF strSize = pe.Graphics.MeasureString(caption, font, pe.ClipRectangle.Width);
						// Centres the text. For a 100x40 clip at its origin and a 60x12 string,
						// posY = 0 + 20 - 6 = 14 and posX = 0 + 50 - 30 = 20. The shift halves an
						// odd size downward, so a width of 101 gives 50.
						float posY = pe.ClipRectangle.Top + ((pe.ClipRectangle.Height >> 1) - (((float)strSize.Height) / (float)2));
						float posX = pe.ClipRectangle.Left + ((pe.ClipRectangle.Width >> 1) - (((float)strSize.Width) / (float)2));
						RectangleF layoutRectangle = new RectangleF(posX, posY, strSize.Width, strSize.Height);
						pe.Graphics.DrawString(caption, font, brush, layoutRectangle);
					}
				}
			}

			/// <summary>
			/// Each helper returns a new brush or font, which the caller disposes in its using
			/// block.
			/// </summary>
			private static Brush GetBackgroundBrush()
				{ return new SolidBrush(Color.FromKnownColor(KnownColor.Control)); }
			private static Brush GetForegroundBrush()
				{ return new SolidBrush(Color.FromKnownColor(KnownColor.ControlText)); }
			private static Font GetCaptionFont()
				{ return new Font(FontFamily.GenericSansSerif.Name, 8.0f); }
		}
		#endregion
	}
}
