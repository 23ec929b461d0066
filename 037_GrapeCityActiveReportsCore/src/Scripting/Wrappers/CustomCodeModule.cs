/*
 * Exposes custom code to expression evaluation as one dynamic object. A name is looked up first
 * among the named class instances, then on the wrapped code instance, then on a module loaded from
 * the given assemblies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Scripting.Wrappers
{
	internal sealed class CustomCodeModule : MarshalByRefObject, IDynamicObject
	{
		private readonly IDictionary<string, object> _instances;
		private readonly IDynamicObject _module;
		private readonly IDynamicObject _instance;

		public static IDynamicObject CreateCustomCodeModule(object instance, IDictionary<string, object> instances, IEnumerable<Assembly> assemblies)
		{
			var module = FrameworkInvoke.LoadModule(assemblies);
			return new CustomCodeModule(instance == null ? null : new InstanceWrapper(instance, string.Empty), instances, module);
		}

		public CustomCodeModule(IDynamicObject instance, IEnumerable<KeyValuePair<string, object>> instances, IDynamicObject module)
		{
			_instance = instance;
			// Each instance is passed through InstanceWrapper.Wrap on entry, so the stored values
			// are already wrapped.
			_instances = instances.ToDictionary(t => t.Key, t => InstanceWrapper.Wrap(t.Value));
			_module = module;
		}

		public object GetValue(string name)
		{
			return _instances.TryGetValue(name, out object value) ? value : _instance?.GetValue(name) ?? _module.GetValue(name);
		}

		public object Invoke(string name, object[] args)
		{
			if (_instance != null)
			{
				var value = _instance.Invoke(name, args);
				if (value != null)
					return value;
			}

			// A null result from the instance, including a swallowed failure, falls through to the
			// module, and any exception the module throws becomes null.
			try
			{
				return _module.Invoke(name, args);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
