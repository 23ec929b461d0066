/*
 * Adds smart panel and wizard support. A private page flag decides whether CreateWizard builds the
 * mail merge page or the general properties wizard group. Opening the smart panel normally resets
 * the flag to Home, and the edit-custom-properties command sets it to MailMerge before showing the
 * action UI. The nested action list gathers shadow properties, general actions and inferred
 * command items for the panel.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
	using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	public sealed partial class FormattedTextDesigner : CustomReportItemDesigner, IValidateable, IWizardProvider
	{
		private enum SmartPanelPage
		{
			Home,
			MailMerge,
		}

		/// <summary>
		/// Read by CreateWizard; OpenSmartPanel sets Home, and OnEditCustomProperties sets
		/// MailMerge just before showing the UI.
		/// </summary>
		private SmartPanelPage SmartPanelTarget { get; set; }

		public IWizardNavigator CreateWizard()
		{
			return SmartPanelTarget == SmartPanelPage.MailMerge
				? FormattedTextWizard.CreateMailMergePage(ReportItem.Site, this)
				: FormattedTextWizard.CreatePropertiesListWizardGroup(ReportItem.Site, this);
		}

		protected override void OpenSmartPanel()
		{
			SmartPanelTarget = SmartPanelPage.Home;
			base.OpenSmartPanel();
		}

		#region Validation

		/// <summary>
		/// Returns an empty array, so this designer reports no validation entries.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			return new ValidationEntry[0];
		}

		#endregion

	}

	#region Inplace Editor and Smart Actionlist Support

	public sealed partial class FormattedTextDesigner
	{
		protected internal override bool IsAllowedInsideReportPart { get; } = true;

		private sealed class FormattedTextActionList : TextFormattingDesigner
		{
			private readonly FormattedTextDesigner _designer;

			internal FormattedTextActionList(FormattedTextDesigner designer) : base(designer.ReportItem)
			{
				_designer = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// Items are added in a fixed order: property items first, then the general action
				// items, then whatever InferCommandItems adds.
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
				{
					// Properties that IsDesignerProperty rejects for CustomReportItem are left out
					// of the panel.
					if (!IsDesignerProperty(pd, typeof(CustomReportItem))) continue;
					// Properties declared on a designer type, such as the shadow properties of
					// FormattedTextDesigner, are bound to the designer; all others are bound to
					// the report item itself.
					items.Add(new DesignerActionPropertyItem(pd, typeof(CustomReportItemDesigner).IsAssignableFrom(pd.ComponentType) ? _designer : (IComponent)_designer.ReportItem));
				}

				foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
				{
					items.Add(item);
				}
				InferCommandItems(this, items);
				return items;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0xF024)]
			private CommandStatus OnEditCustomProperties(ICollection arguments, out ICollection results)
			{
				results = null;
				// Without a site there is no service to show UI, so the command does nothing but
				// still returns NoError.
				if(Component?.Site != null)
				{
					// Set before ShowUI so that a wizard created for this UI opens on the mail
					// merge page instead of Home.
					_designer.SmartPanelTarget = SmartPanelPage.MailMerge;
					((DesignerActionUIService) Component.Site.GetService(typeof (DesignerActionUIService))).ShowUI(Component);
				}
				return CommandStatus.NoError;
			}
		}
	}

	#endregion
}
