/*
 * Exposes an arbitrary object to the expression evaluator as an IDynamicObject, resolving member
 * reads and calls through DynamicDispatch. Results are returned as-is only when they are simple
 * values, arrays of simple elements or MarshalByRefObject. Any other result is wrapped in turn, so
 * object results stay behind a wrapper.
 */
using System;
using System.Reflection;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Scripting.Bridge;

internal sealed class InstanceWrapper : MarshalByRefObject, IDynamicObject
{
	private readonly object instance;

	private readonly string pageReportGuid;

	public InstanceWrapper(object instance, string pageReportGuid)
	{
		if (instance == null)
		{
			throw new ArgumentNullException("instance");
		}
		this.instance = instance;
		this.pageReportGuid = pageReportGuid;
	}

	public object GetValue(string name)
	{
		try
		{
			// Any failure, including an unknown member, yields null, which callers cannot tell
			// apart from a real null value.
			object value = DynamicDispatch.Invoke(name, instance, null);
			return Wrap(value);
		}
		catch (Exception)
		{
			return null;
		}
	}

	public object Invoke(string name, object[] args)
	{
		try
		{
			// Before each call, a Guid property on the target, if present, is set to this
			// wrapper's page report guid. Wrappers made by Wrap carry null here.
			PropertyInfo property = instance.GetType().GetTypeInfo().GetProperty("Guid");
			if (property != null)
			{
				property.SetValue(instance, pageReportGuid, null);
			}
			return Wrap(DynamicDispatch.Invoke(name, instance, args));
		}
		catch (System.Security.SecurityException)
		{
			throw;
		}
		catch (Exception)
		{
		}
		return null;
	}

	public static object Wrap(object value)
	{
		if (value == null)
		{
			return null;
		}
		Type type = value.GetType();
		if (IsSimpleType(type))
		{
			return value;
		}
		// An int[] passes through unchanged, while an array whose element type is not simple is
		// wrapped as a single object.
		if (type.IsArray && IsSimpleType(type.GetElementType()))
		{
			return value;
		}
		if (value is MarshalByRefObject)
		{
			return value;
		}
		return new InstanceWrapper(value, null);
	}

	/// <summary>
	/// Enums and all value types, including structs, count as simple. Reference types defer to
	/// DynamicDispatch.IsPrimitive.
	/// </summary>
	private static bool IsSimpleType(Type type)
	{
		if (!type.GetTypeInfo().IsEnum && !type.GetTypeInfo().IsValueType)
		{
			return DynamicDispatch.IsPrimitive(type);
		}
		return true;
	}
}
