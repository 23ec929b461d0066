/*
 * Exposes a component's property-style designer actions as a name-keyed table that can be read,
 * written and enumerated, and runs commands for a component. Create takes the action and action-UI
 * services from the component's site. Update then asks the action service for the component's
 * action lists and rebuilds the table, keeping only PropertyActionItem entries keyed by member
 * name. The indexer and GetPropertyDescriptor look names up in that table, and enumeration yields
 * the items themselves.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal sealed class PropertyItemProvider : IEnumerable
	{
		private IComponent currentComponent;
		private DesignerActionService service;
		private DesignerActionUIService uiService;

		public DesignerActionService ActionService
		{
			get { return service; }
			set { service = value; }
		}

		public DesignerActionUIService ActionUIService
		{
			get { return uiService; }
			set { uiService = value; }
		}

		public IComponent CurrentComponent
		{
			get { return currentComponent; }
		}

		/// <summary>
		/// An unsited component gives null. Without an action service, the provider comes back
		/// empty and Update is skipped, because Update reads actions through that service.
		/// </summary>
		public static PropertyItemProvider Create(IComponent component)
		{
			IServiceProvider provider = component.Site;
			if(provider == null)
				return null;

			DesignerActionUIService uiService = provider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
			DesignerActionService ownerActionService = provider.GetService(typeof(DesignerActionService)) as DesignerActionService;
			if(ownerActionService == null)
				return new PropertyItemProvider(null, uiService);

			PropertyItemProvider provider2 = new PropertyItemProvider(ownerActionService, uiService);
			provider2.Update(component);
			return provider2;
		}

		/// <summary>
		/// Maps member name to PropertyActionItem; each Update replaces the whole table.
		/// </summary>
		private System.Collections.Hashtable actionItems = new System.Collections.Hashtable();

		public PropertyItemProvider(DesignerActionService service, DesignerActionUIService uiService)
		{
			this.ActionService = service;
			this.ActionUIService = uiService;
		}

		public Hashtable GetActionItemDictionary(IComponent component)
		{
			return Update(service.GetComponentActions(component));
		}

		public void Update(IComponent component)
		{
			this.currentComponent = component;
			this.actionItems = GetActionItemDictionary(this.currentComponent);
		}

		/// <summary>
		/// A null collection and null lists are skipped. Items are taken in each list's sorted
		/// order, so when two lists share a member name, the later item wins.
		/// </summary>
		static Hashtable Update(DesignerActionListCollection actionLists)
		{
			Hashtable actionItems = new Hashtable();
			if (actionLists == null)
				return actionItems;
			foreach (PropertyActionItem sui in actionLists.Cast<DesignerActionList>().Where(e => e != null).SelectMany(f => f.GetSortedActionItems().OfType<PropertyActionItem>()))
			{
				actionItems[sui.MemberName] = sui;
			}
			return actionItems;
		}

		/// <summary>
		/// Unknown names read as null, and writes to them are dropped; known names go through the
		/// item's GetValue and SetValue.
		/// </summary>
		public object this[string name]
		{
			get
			{
				PropertyActionItem sui = this.actionItems[name] as PropertyActionItem;
				if (sui == null)
					return null;
				return sui.GetValue();
			}
			set
			{
				PropertyActionItem sui = this.actionItems[name] as PropertyActionItem;
				if (sui == null)
					return;
				sui.SetValue(value);
			}
		}
		public System.ComponentModel.PropertyDescriptor GetPropertyDescriptor(string name)
		{
			PropertyActionItem sui = this.actionItems[name] as PropertyActionItem;
			if (sui == null)
				return null;
			return sui.PropertyDescriptor;
		}
		public IEnumerator GetEnumerator()
		{
			return this.actionItems.Values.GetEnumerator();
		}

		/// <summary>
		/// A missing command item gives an execution error status and a disabled one gives
		/// UnsupportedCommand; in both cases newSelection stays null.
		/// </summary>
		public CommandStatus ExecuteCommand(System.ComponentModel.Design.CommandID cmdId, ICollection selectedObjects, out ICollection newSelection)
		{
			newSelection = null;
			CommandItem cmd = ReportCommandHandler.GetCommandItemForComponent(ActionService, CurrentComponent, cmdId);
			if(cmd == null)
				return CommandStatus.CreateExecutionError("Failed to find ui command item");
			if(!cmd.Enabled)
				return CommandStatus.UnsupportedCommand;
			return cmd.Execute(cmdId, selectedObjects, out newSelection);
		}

		/// <summary>
		/// This works like the method above, but for a given component instead of the current one.
		/// </summary>
		internal CommandStatus ExecuteCommand(System.ComponentModel.Design.CommandID cmdId, System.ComponentModel.IComponent component, System.Collections.ICollection selectedObjects, out System.Collections.ICollection newSelection)
		{
			newSelection = null;
			CommandItem cmd = ReportCommandHandler.GetCommandItemForComponent(ActionService, component, cmdId);
			if (cmd == null)
				return CommandStatus.CreateExecutionError("Failed to find ui command item");
			if (!cmd.Enabled)
				return CommandStatus.UnsupportedCommand;
			return cmd.Execute(cmdId, selectedObjects, out newSelection);
		}
	}
}
