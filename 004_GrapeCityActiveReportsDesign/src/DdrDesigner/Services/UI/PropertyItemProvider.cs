/*
 * Flattens a component's designer action lists into a lookup of property action items keyed by
 * member name. Callers can read, write and enumerate property values through that lookup and run
 * action commands. Create builds the lookup through Update. Later calls to Update(component)
 * rebuild it and make that component the target of ExecuteCommand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using CommandID = System.ComponentModel.Design.CommandID;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.Win.Internal;

#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
  internal sealed class PropertyItemProvider : IEnumerable
  {
    private IComponent currentComponent;
    private Hashtable actionItems = new Hashtable();
    private DesignerActionService service;

    public DesignerActionService ActionService
    {
      get => this.service;
      set => this.service = value;
    }

    public IComponent CurrentComponent => this.currentComponent;

    /// <summary>
    /// Returns null when the component has no site. When no DesignerActionService is available, it
    /// returns a provider whose item table stays empty and whose CurrentComponent stays null.
    /// </summary>
    public static PropertyItemProvider Create(IComponent component)
    {
      IServiceProvider site1 = component.Site;
      if (site1 == null)
        return (PropertyItemProvider) null;
      if (!(site1.GetService(typeof (DesignerActionService)) is DesignerActionService service))
        return new PropertyItemProvider((DesignerActionService) null);
      PropertyItemProvider propertyItemProvider = new PropertyItemProvider(service);
      propertyItemProvider.Update(component);
      return propertyItemProvider;
    }

    public PropertyItemProvider(DesignerActionService service) => this.ActionService = service;

    public Hashtable GetActionItemDictionary(IComponent component)
    {
      return PropertyItemProvider.Update(this.service.GetComponentActions(component));
    }

    public void Update(IComponent component)
    {
      this.currentComponent = component;
      this.actionItems = this.GetActionItemDictionary(this.currentComponent);
    }

    /// <summary>
    /// Returns an empty table for null input. Only PropertyDescriptorActionItem entries from
    /// non-null lists are kept, in each list's sorted order. When two items share a MemberName, the
    /// later one wins.
    /// </summary>
    private static Hashtable Update(DesignerActionListCollection actionLists)
    {
      Hashtable hashtable = new Hashtable();
      if (actionLists == null)
        return hashtable;
      foreach (PropertyDescriptorActionItem actionItem in ((IEnumerable) actionLists).Cast<DesignerActionList>().Where<DesignerActionList>((Func<DesignerActionList, bool>) (actionList => actionList != null)).SelectMany<DesignerActionList, PropertyDescriptorActionItem>((Func<DesignerActionList, IEnumerable<PropertyDescriptorActionItem>>) (actionList => actionList.GetSortedActionItems().OfType<PropertyDescriptorActionItem>())))
        hashtable[(object) actionItem.MemberName] = (object) actionItem;
      return hashtable;
    }

    /// <summary>
    /// Reading an unknown name gives null, and writing one is ignored. Setting a value goes through
    /// the action item's SetValue.
    /// </summary>
    public object this[string name]
    {
      get
      {
        return this.actionItems[(object) name] is PropertyDescriptorActionItem actionItem ? actionItem.GetValue() : (object) null;
      }
      set
      {
        if (!(this.actionItems[(object) name] is PropertyDescriptorActionItem actionItem))
          return;
        actionItem.SetValue(value);
      }
    }

    public PropertyDescriptor GetPropertyDescriptor(string propertyName)
    {
      return this.actionItems[(object) propertyName] is PropertyDescriptorActionItem actionItem ? actionItem.PropertyDescriptor : (PropertyDescriptor) null;
    }

    /// <summary>
    /// Enumerates the stored action items. Hashtable gives no guaranteed order.
    /// </summary>
    public IEnumerator GetEnumerator() => this.actionItems.Values.GetEnumerator();

    /// <summary>
    /// Acts on CurrentComponent. A missing command item gives an execution-error status, and a
    /// disabled one gives UnsupportedCommand. paramsOut is null unless Execute sets it.
    /// </summary>
    public CommandStatus ExecuteCommand(
      CommandID command,
      ICollection paramsIn,
      out ICollection paramsOut)
    {
      paramsOut = (ICollection) null;
      StatusAwareMethodItem commandItemForComponent = CommandParameterConverter.GetCommandItemForComponent(this.ActionService, this.CurrentComponent, command);
      if (commandItemForComponent == null)
        return CommandStatus.CreateExecutionError("Failed to find ui command item");
      return !commandItemForComponent.Enabled ? CommandStatus.UnsupportedCommand : commandItemForComponent.Execute(command, paramsIn, out paramsOut);
    }

    /// <summary>
    /// Same as the public overload, but looks up the command on the component passed in, not on
    /// CurrentComponent.
    /// </summary>
    internal CommandStatus ExecuteCommand(
      CommandID command,
      IComponent component,
      ICollection paramsIn,
      out ICollection paramsOut)
    {
      paramsOut = (ICollection) null;
      StatusAwareMethodItem commandItemForComponent = CommandParameterConverter.GetCommandItemForComponent(this.ActionService, component, command);
      if (commandItemForComponent == null)
        return CommandStatus.CreateExecutionError("Failed to find ui command item");
      return !commandItemForComponent.Enabled ? CommandStatus.UnsupportedCommand : commandItemForComponent.Execute(command, paramsIn, out paramsOut);
    }
  }
}
