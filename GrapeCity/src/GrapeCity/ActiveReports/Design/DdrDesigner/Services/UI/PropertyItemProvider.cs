using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	/// <summary>
	/// Holds the property items of the current component's action lists, keyed by member name, and
	/// forwards commands to the action service.
	/// </summary>
	internal sealed class PropertyItemProvider : IEnumerable
	{
		Hashtable actionItems = new Hashtable();
		IComponent currentComponent;
		GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService service;
		DesignerActionUIService uiService;

		public GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService ActionService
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
		/// Creates an instance of the PropertyItemProvider sevice provider.
		/// </summary>
		/// <param name="target">Target.</param>
		/// <returns>
		/// An instance of the PropertyItemProvider service provider if the service 
		/// providers for DesignerActionService and DesignerActionUIService are available, 
		/// otherwise null.
		/// </returns>
		public static PropertyItemProvider Create(IComponent target)
		{
			// A component without a site cannot supply services, so no provider is created.
			IServiceProvider serviceProvider = target.Site;

			if (serviceProvider == null)
				return null;

			DesignerActionUIService actionUIService = serviceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
			GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService actionService = serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
			if (actionService == null)
			{
				// Without an action service no items are loaded and the provider starts empty,
				// with no current component.
				return new PropertyItemProvider(null, actionUIService);
			}
			else
			{
				PropertyItemProvider provider = new PropertyItemProvider(actionService, actionUIService);
				provider.Update(target);
				return provider;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyItemProvider" /> class.
		/// </summary>
		/// <param name="actionService">Designer action service.</param>
		/// <param name="actionUIService">Designer action UI service.</param>
		public PropertyItemProvider(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService actionService, DesignerActionUIService actionUIService)
		{
			ActionService = actionService;
			ActionUIService = actionUIService;
		}

		/// <summary>
		/// get Action Item Dictionary
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public Hashtable GetActionItemDictionary(IComponent target)
		{
			// Requires a non-null action service; it throws otherwise.
			return Update(service.GetComponentActions(target));
		}

		/// <summary>
		/// Add a component as a object that has a smart tag element.
		/// </summary>
		/// <param name="target"></param>
		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public void Update(IComponent target)
		{
			// Replaces the whole item table, so items from a previous component do not linger.
			currentComponent = target;
			actionItems = GetActionItemDictionary(currentComponent);
		}

		private static Hashtable Update(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionListCollection lists)
		{
			Hashtable itemTable = new Hashtable();

			if (lists == null)
				return itemTable;

			foreach (DesignerActionPropertyItem item in lists.Cast<DesignerActionList>().Where(list => list != null)
				.SelectMany(list => list.GetSortedActionItems().OfType<DesignerActionPropertyItem>()))
			{
				// When two lists expose the same member name, the later item in list order wins.
				itemTable[item.MemberName] = item;
			}

			return itemTable;
		}

		/// <summary>
		/// Get or set a schema value by a given action item.
		/// </summary>
		/// <param name="name">Action item.</param>
		/// <returns>The item with specified action item.</returns>
		public object this[string name]
		{
			// An unknown name reads as null and a write to it is ignored, so a misspelt name fails
			// silently.
			get
			{
				DesignerActionPropertyItem item = actionItems[name] as DesignerActionPropertyItem;
				if (item == null)
					return null;
				return item.GetValue();
			}
			set
			{
				DesignerActionPropertyItem item = actionItems[name] as DesignerActionPropertyItem;
				if (item == null)
					return;
				item.SetValue(value);
			}
		}

		/// <summary>
		/// Gets the property descriptor for the specified action item.
		/// </summary>
		/// <param name="name">Action item.</param>
		/// <returns>Property descriptor.</returns>
		public PropertyDescriptor GetPropertyDescriptor(string name)
		{
			DesignerActionPropertyItem item = actionItems[name] as DesignerActionPropertyItem;
			if (item == null)
				return null;

			return item.PropertyDescriptor;
		}

		/// <summary>
		/// Enumerate a schema list.
		/// </summary>
		/// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
		public IEnumerator GetEnumerator()
		{
			return actionItems.Values.GetEnumerator();
		}

		/// <summary>
		/// Execute a command with a given arguments.
		/// </summary>
		/// <param name="commandId">Comand to execute.</param>
		/// <param name="args">Collection of arguments.</param>
		/// <param name="outArgs">Out argument.</param>
		/// <returns>Status of execution.</returns>
		public CommandStatus ExecuteCommand(CommandID commandId, ICollection args, out ICollection outArgs)
		{
			outArgs = null;

			// Uses the component last passed to Update; the internal overload takes the component
			// explicitly instead.
			var commandItem = ReportDesignerCommandHandler.GetCommandItemForComponent(ActionService, CurrentComponent, commandId);
			if (commandItem == null)
				return CommandStatus.CreateExecutionError("Failed to find ui command item");

			// Disabled commands are reported as unsupported rather than as an execution error.
			if (!commandItem.Enabled)
				return CommandStatus.UnsupportedCommand;

			return commandItem.Execute(commandId, args, out outArgs);
		}

		internal CommandStatus ExecuteCommand(CommandID commandId, IComponent currentComponent, ICollection args, out ICollection outArgs)
		{
			outArgs = null;

			var commandItem = ReportDesignerCommandHandler.GetCommandItemForComponent(ActionService, currentComponent, commandId);
			if (commandItem == null)
				return CommandStatus.CreateExecutionError("Failed to find ui command item");

			if (!commandItem.Enabled)
				return CommandStatus.UnsupportedCommand;

			return commandItem.Execute(commandId, args, out outArgs);
		}
	}
}
