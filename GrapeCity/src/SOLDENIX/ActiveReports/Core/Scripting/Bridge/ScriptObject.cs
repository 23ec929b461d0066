/*
 * Combines named instances, an optional host object and a loaded code module into one
 * IDynamicObject, searching them in that order for member reads. A null result from one source
 * means "not found" and passes the lookup on. As a result, a member whose real value is null falls
 * through to the next source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Scripting.Bridge;

internal sealed class ScriptObject : MarshalByRefObject, IDynamicObject
{
	private readonly IDictionary<string, object> instances;

	private readonly IDynamicObject instance;

	private readonly IDynamicObject module;

	/// <summary>
	/// The module comes from FrameworkInvoke.LoadModule over the given assemblies, and the host
	/// object is wrapped with an empty guid.
	/// </summary>
	public static IDynamicObject CreateCustomCodeModule(object instance, IDictionary<string, object> instances, IEnumerable<Assembly> assemblies)
	{
		IDynamicObject dynamicObject = FrameworkInvoke.LoadModule(assemblies);
		return new ScriptObject((instance != null) ? new InstanceWrapper(instance, string.Empty) : null, instances, dynamicObject);
	}

	public ScriptObject(IDynamicObject instance, IEnumerable<KeyValuePair<string, object>> instances, IDynamicObject module)
	{
		this.instance = instance;
		// Keys match case-insensitively and each value is wrapped once here. Two keys that differ
		// only in case make ToDictionary throw.
		this.instances = instances.ToDictionary((KeyValuePair<string, object> kvp) => kvp.Key, (KeyValuePair<string, object> kvp) => InstanceWrapper.Wrap(kvp.Value), StringComparer.OrdinalIgnoreCase);
		this.module = module;
	}

	public object GetValue(string name)
	{
		object value;
		if (instances.TryGetValue(name, out value))
		{
			return value;
		}
		if (instance != null)
		{
			object value2 = instance.GetValue(name);
			if (value2 != null)
			{
				return value2;
			}
		}
		return module.GetValue(name);
	}

	/// <summary>
	/// Calls skip the named instances and consult only the host object, then the module. Module
	/// failures return null, but an exception from instance.Invoke is not caught here.
	/// </summary>
	public object Invoke(string name, object[] args)
	{
		if (instance != null)
		{
			object obj = instance.Invoke(name, args);
			if (obj != null)
			{
				return obj;
			}
		}
		try
		{
			return module.Invoke(name, args);
		}
		catch (Exception)
		{
			return null;
		}
	}
}
