/*
 * Wraps an arbitrary object so that its members can be read and invoked through DynamicDispatch.
 * Results are wrapped the same way, and most failures return null.
 */
using System;
using System.Reflection;
using System.Security;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Scripting.Wrappers
{
	internal sealed class InstanceWrapper : MarshalByRefObject, IDynamicObject
	{
		private readonly object _publicObject;
		private readonly string _pageReportGuid;

		public InstanceWrapper(object instance, string pageReportGuid)
		{
			if (instance == null) throw new ArgumentNullException(nameof(instance));
			_publicObject = instance;
			_pageReportGuid = pageReportGuid;
		}

		public object GetValue(string name)
		{
			try
			{
				return Wrap(DynamicDispatch.Invoke(name, _publicObject, null));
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
				// Before each call, a Guid property on the target, if it has one, is set to this
				// wrapper's page report guid.
				var prop = _publicObject.GetType().GetTypeInfo().GetProperty("Guid");
				if (prop != null)
					prop.SetValue(_publicObject, _pageReportGuid);
				return Wrap(DynamicDispatch.Invoke(name, _publicObject, args));
			}
			catch (SecurityException)
			{
				// Security failures propagate instead of becoming null.
				throw;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Enums, value types, DynamicDispatch primitives, arrays of these and MarshalByRefObject
		/// instances are returned as they are. Anything else is wrapped with a null guid.
		/// </summary>
		public static object Wrap(object value)
		{
			if (value == null)
				return null;
			var type = value.GetType();
			if (IsValueType(type))
				return value;
			if (type.IsArray && IsValueType(type.GetElementType()))
				return value;
			if (value is MarshalByRefObject)
				return value;
			return new InstanceWrapper(value, null);
		}

		private static bool IsValueType(Type type)
		{
			return type.GetTypeInfo().IsEnum ||
				type.GetTypeInfo().IsValueType ||
				DynamicDispatch.IsPrimitive(type);
		}
	}
}
