/*
 * Builds the smart-panel action list for the body designer and handles its commands.
 * GetSortedActionItems adds the Appearance and Layout headers, then one property item per designer
 * property from the shadow property collection, then whatever command items InferCommandItems
 * adds. The private UICommand-tagged methods handle commands routed by id, and the status method
 * named in each attribute reports their state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal partial class BodyDesigner
	{
		private sealed class BodyActionList : ComponentActionList
		{
			private readonly BodyDesigner designer;

			public BodyActionList(BodyDesigner owner) : base(owner)
			{
				if (owner == null)
					throw new ArgumentException("designer");
				designer = owner;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var list = new DesignerActionItemCollection();
				list.Add(new ActionHeaderItem("Appearance"));
				list.Add(new ActionHeaderItem("Layout"));

				// Iterate the properties of the ShadowPropertyCollection and add all that are marked as
				// designer properties and that are not base properties.
				foreach (PropertyDescriptor prop in designer.ShadowProperties.PropertyDescriptors)
				{
					// Properties declared on BodyDesigner itself, such as Columns or the Size
					// shadow property, are bound to the designer instance. All others are bound to
					// the Body model object.
					if (ReportComponentDesigner.IsDesignerProperty(prop, typeof(PageReportModel.Body)))
						list.Add(new PropertyActionItem(prop, prop.ComponentType == typeof(BodyDesigner) ? (IComponent)designer : designer.Component));
				}

				InferCommandItems(this, list);

				return list;
			}



#pragma warning disable IDE0051

			/// <summary>
			/// Properties
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnProperties(ICollection selection, out ICollection commandList)
			{
				// This handler serves several command ids. Only ids 397 and 28 open the smart
				// panel; for any other id it does nothing and still reports NoError.
				var cmd = PeekExecutionContext() as CommandID;
				commandList = null;
				if (cmd.ID == 397 || cmd.ID == 28)
				{
					designer.OpenSmartPanel();
				}

				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 11, "UpdateChangeZindexStatus")]
			private CommandStatus OnBringToFront(ICollection selection, out ICollection commandList)
			{
				// The base result is not passed on; this always reports NoError.
				base.OnBringToFront(selection, out commandList);

				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 33, "UpdateChangeZindexStatus")]
			private CommandStatus OnSendToBack(ICollection selection, out ICollection commandList)
			{
				base.OnSendToBack(selection, out commandList);

				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateOnDelete")]
			protected CommandStatus OnDelete(ICollection selection, out ICollection commandList)
			{
				return base.OnDelete(selection, out commandList);
			}

			/// <summary>
			/// The flag passed to CommandState is true only when the primary selection is not the
			/// body itself, the report is not FPL, and the selection is not a protected master
			/// content placeholder.
			/// </summary>
			private CommandState UpdateOnDelete(int commandId)
			{
				IMasterContentService? master = GetService(typeof(IMasterContentService)) as IMasterContentService;
				bool visible = designer.SelectionService.PrimarySelection != designer.Component && !DesignerHelper.IsFplReport(designer.Component) &&
							   !DesignerHelper.IsProtectedContentPlaceHolder(master, designer.SelectionService.PrimarySelection as ReportItem);

				return new CommandState(true, visible, false);
			}

#pragma warning restore  IDE0051
		}
	}
}
