/*
 * Holds the contexts that are passed to converters. The encoding context carries the manager and a
 * serialization visibility. The decoding context carries the manager, a target type and a
 * descriptor-to-object map that all its forks share. Event handler names live in the manager's
 * State.Events under "componentName.EventName": decoding records them and encoding reads them
 * back. MethodDeclaration and MethodParameter are plain data holders.
 */
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;

// ReSharper disable CheckNamespace
namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public class CodeDomEncodingContext
	{
		private readonly ICodeDomSerializationManager _manager;

		public CodeDomEncodingContext(ICodeDomSerializationManager manager, DesignerSerializationVisibility visibility = DesignerSerializationVisibility.Visible)
		{
			_manager = manager;
			Visibility = visibility;
		}

		public ICodeDomSerializationManager Manager => _manager;

		public DesignerSerializationVisibility Visibility { get; }

		/// <summary>
		/// Keeps the same manager and changes only the visibility.
		/// </summary>
		public CodeDomEncodingContext Fork(DesignerSerializationVisibility visibility) => new CodeDomEncodingContext(Manager, visibility);
		/// <summary>
		/// Returns null when the owner has no name or no handler was recorded for that event.
		/// </summary>
		public string GetEventHandlerName(object owner, EventInfo @event)
		{
			var name = _manager.GetName(owner);
			if (string.IsNullOrEmpty(name))
				return null;
			var evname = name + "." + @event.Name;
			if (!Manager.State.Events.TryGetValue(evname, out string handlerName))
				return null;
			return handlerName;
		}
	}

	public class CodeDomDecodingContext
	{
		private ICodeDomSerializationManager _manager;

		public CodeDomDecodingContext(ICodeDomSerializationManager manager, System.Type type = null,
			Dictionary<BaseDescriptor, object> map = null)
		{
			_manager = manager;
			Type = type;
			Map = map;
		}

		public ICodeDomSerializationManager Manager => _manager;

		public System.Type Type { get; }

		public Dictionary<BaseDescriptor, object> Map { get; }

		/// <summary>
		/// Forks share the same Map instance, so objects built in nested decodes stay visible to
		/// the caller.
		/// </summary>
		public CodeDomDecodingContext Fork(System.Type type) => new CodeDomDecodingContext(Manager, type, Map);

		/// <summary>
		/// Results without a name are skipped. A later handler for the same component and event
		/// replaces the earlier one.
		/// </summary>
		public void SetEventHandlerValue(object result, EventInfo evt, string handlerName)
		{
			var name = _manager.GetName(result);
			if (string.IsNullOrEmpty(name))
				return;
			var evname = name + "." + evt.Name;
			_manager.State.Events[evname] = handlerName;
		}
	}

	/// <summary>
	/// Holds a method's name, parameters and return type as text, plus a row and column position.
	/// </summary>
	public class MethodDeclaration
	{
		public string Name { get; set; }
		public MethodParameter[] Parameters { get; set; }
		public string ReturnType { get; set; }
		public int RowNumber { get; set; }
		public int ColumnNumber { get; set; }
	}

	public class MethodParameter
	{
		/// <summary>
		/// Gets or sets the name of the parameter.
		/// </summary>
		/// <value>The name of the parameter.</value>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the type of the parameter.
		/// </summary>
		/// <value>The type of the parameter.</value>
		public string Type { get; set; }
	}
}
