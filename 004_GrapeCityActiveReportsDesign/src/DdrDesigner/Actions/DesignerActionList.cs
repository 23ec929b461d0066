using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
  /// <summary>
  /// Provides a list of items that can be displayed using a designer action UI.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DesignerActionList
  {
    private bool autoShow;
    private readonly IComponent component;
    /// <summary>
    /// Holds the first non-null result of GetSortedActionItems. A null result is not stored, so
    /// GetSortedActionItems runs again on each read until it returns a collection.
    /// </summary>
    DesignerActionItemCollection cachedActionItems;
    /// <summary>
    /// Contexts are taken off in last-in, first-out order. Pop and Peek on an empty Stack throw
    /// InvalidOperationException, so every pop or peek needs an earlier push.
    /// </summary>
    private readonly Stack executionContexts;

    /// <summary>
    /// Initializes a new <see cref="T:System.ComponentModel.Design.DesignerActionList"/> for the specified component.
    /// </summary>
    /// <param name="component">The component to create the action list for.</param>
    protected DesignerActionList(IComponent component)
    {
      // Rejecting null here lets Component and GetService use the field without checks.
      if (component == null)
        throw new ArgumentNullException(nameof(component));
      this.component = component;
      this.executionContexts = new Stack();
    }

    /// <summary>
    /// Gets or sets a value indicating whether the designer action UI should appear
    /// automatically when the associated component is selected by a designer.
    /// </summary>
    /// <returns>
    /// <see langword="true"/> if the designer action UI should appear automatically when the component is selected; otherwise, <see langword="false"/>.
    /// </returns>
    public virtual bool AutoShow
    {
      get
      {
        return this.autoShow;
      }
      set
      {
        this.autoShow = value;
      }
    }

    /// <summary>
    /// Gets the component associated with this action list.
    /// </summary>
    /// <returns>
    /// The component that is associated with this action list.
    /// </returns>
    public IComponent Component
    {
      get
      {
        return this.component;
      }
    }

    /// <summary>
    /// Returns the service of the specified type from the site of the component associated with this
    /// action list.
    /// </summary>
    /// <param name="serviceType">The type of service to retrieve.</param>
    /// <returns>
    /// An implementation of the service, or <see langword="null"/> if the service cannot be resolved.
    /// </returns>
    public object GetService(Type serviceType)
    {
      // A component that is not sited yields null for every service instead of throwing.
      if (this.component.Site == null)
        return (object)null;
      else
        return this.component.Site.GetService(serviceType);
    }

    /// <summary>
    /// When overridden in a derived class, returns the collection of
    /// <see cref="T:System.ComponentModel.Design"/> items contained in the list.
    /// </summary>
    /// <returns>
    /// A <see cref="DesignerActionItemCollection"/> containing items in the list.
    /// </returns>
    public virtual DesignerActionItemCollection GetSortedActionItems()
    {
      return null;
    }

    /// <summary>
    /// Once a non-null collection is cached, later changes to what GetSortedActionItems would
    /// return are not seen through this property.
    /// </summary>
    internal virtual DesignerActionItemCollection SortedActionItems
    {
      get 
      {
        if(cachedActionItems == null)
        {
          cachedActionItems = GetSortedActionItems();
        }
        return cachedActionItems; 
      }
    }


    /// <summary>
    /// Returns the first CommandItem whose CommandID matches, so later duplicates are ignored.
    /// Entries of other types are skipped.
    /// </summary>
    internal virtual CommandItem GetCommandItem(CommandID command)
    {
      DesignerActionItemCollection actionItems = SortedActionItems;
      if (actionItems == null)
        return null;
      foreach (object item in actionItems)
      {
        CommandItem commandItem = item as CommandItem;
        if (commandItem != null && commandItem.CommandID.Equals(command))
          return commandItem;
      }
      return null;
    }

    internal virtual void PushExecutionContext(object context)
    {
      executionContexts.Push(context);
    }

    internal object PopExecutionContext()
    {
      return executionContexts.Pop();
    }

    internal object PeekExecutionContext()
    {
      return executionContexts.Peek();
    }

    /// <summary>
    /// Scans public and non-public instance methods of the owner's runtime type. Each
    /// UICommandAttribute on a method adds one item, so a method marked twice yields two items
    /// bound to the same method. GetMethods does not guarantee any order.
    /// </summary>
    protected void InferCommandItems(object ownerInstance, DesignerActionItemCollection items)
    {
      
      MethodInfo[] methods = ownerInstance.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      for (int i = 0; i < methods.Length; i++)
      {
        MethodInfo methodInfo = methods[i];
        UICommandAttribute[] uiCommands = methodInfo.GetCustomAttributes(typeof(UICommandAttribute), false) as UICommandAttribute[];
        if (uiCommands.Length != 0)
        {
          for (int j = 0; j < uiCommands.Length; ++j)
          {
            // A null or empty Name falls back to the method name, and an empty DisplayName falls
            // back to that result. A method DeleteRow with neither set gives "DeleteRow" for both.
            var methodName = uiCommands[j].Name == null || uiCommands[j].Name.Length == 0 ? methodInfo.Name : uiCommands[j].Name;
            var displayName = uiCommands[j].DisplayName == null || uiCommands[j].DisplayName.Length == 0 ? methodName : uiCommands[j].DisplayName;
            DesignerActionItem item;
            // Only the custom command group produces CustomCommandItem, which can take a parent
            // and an icon. All other groups get a CommandItem with the Visible and Latched flags.
            if (uiCommands[j].CommandGuid != UIContexts.CustomUICommandGroup)
            {
              // CreateDelegate by name throws ArgumentException if the method, or the named status
              // callback, does not match the handler signature on ownerInstance.
              item = new CommandItem(this, methodName, displayName, uiCommands[j].CommandGuid, uiCommands[j].CommandId, 
                                                           uiCommands[j].Visible, uiCommands[j].Latched, Delegate.CreateDelegate(typeof(CommandInvokeHandler),
                                                           ownerInstance, methodInfo.Name) as CommandInvokeHandler, 
                                                           (uiCommands[j].UpateStatusCallbackName != null && uiCommands[j].UpateStatusCallbackName.Length > 0) ?
                                                           Delegate.CreateDelegate(typeof(UpdateStatusHandler), ownerInstance, uiCommands[j].UpateStatusCallbackName) as UpdateStatusHandler : null); 
            }
            else
            {
              CustomCommandItem verb = new CustomCommandItem(this, methodName,
                                                                         displayName, uiCommands[j].CommandGuid, uiCommands[j].CommandId,
                                                                         Delegate.CreateDelegate(typeof(CommandInvokeHandler), ownerInstance, methodInfo.Name) as CommandInvokeHandler,
                                                                         (uiCommands[j].UpateStatusCallbackName != null && uiCommands[j].UpateStatusCallbackName.Length > 0) ?
                                                                         Delegate.CreateDelegate(typeof(UpdateStatusHandler), ownerInstance, uiCommands[j].UpateStatusCallbackName) as UpdateStatusHandler : null);
              UICustomCommandAttribute customUICmd = uiCommands[j] as UICustomCommandAttribute;
              if(customUICmd != null)
              {
                // A ParentCommandId of zero means no parent, so the item keeps its default.
                if(customUICmd.ParentCommandId != 0)
                {
                  verb.ParentCommandID = customUICmd.ParentCommandId;
                }
                // Only the first image attribute on the method is used.
                UICustomCommandImageAttribute[] cmdImageAttr = 
                  (UICustomCommandImageAttribute[])methodInfo.GetCustomAttributes(typeof(UICustomCommandImageAttribute), false);
                if(cmdImageAttr != null && cmdImageAttr.Length > 0)
                {
                  Bitmap bitmap = new Bitmap(cmdImageAttr[0].ResourceLocator, cmdImageAttr[0].ImageResourceName);
                  // Color.Transparent acts as "no key color", so no pixels are made transparent.
                  if(cmdImageAttr[0].TransparentColor != Color.Transparent)
                    bitmap.MakeTransparent(cmdImageAttr[0].TransparentColor);
                  verb.Icon = bitmap;
                }
              }
              item = verb;
            }
            items.Add(item);
          }
        }
      }
    }
    /// <summary>
    /// Commands on a report item placed in a grid are disabled while more than one grid cell is
    /// selected.
    /// </summary>
    internal CommandState UpdateGridItemsPropertiesStatus(int cookie)
    {
      var reportItem = component as PageReportModel.ReportItem;
      if (reportItem != null)
      {
        if (reportItem.Site != null)
        {
          var designerHost = (IDesignerHost)reportItem.Site.GetService(typeof(IDesignerHost));
          if (designerHost != null)
          {
            // The grid is found as the parent Control of the item's designer. If the designer is
            // not a Control, the parent is null and the command stays enabled.
            var compParent = (designerHost.GetDesigner(component) as Control)?.Parent;
            var reportTable = compParent as IGridController;
            if (reportTable != null)
              {
				if(reportTable.GetSelection().Cells.Length > 1)
                  return new CommandState(false, false);
			  }		
		  }
	    }
      }
      // If the site, host or grid is missing, or at most one cell is selected, the command is
      // enabled.
      return new CommandState(true, false);
    }

  }
}
