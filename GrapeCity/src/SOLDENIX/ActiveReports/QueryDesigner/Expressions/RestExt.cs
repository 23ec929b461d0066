/*
 * Builds REST routes by reflecting over a model type. Each object level gets a GET for the whole
 * instance, a GET per filtered property plus an Update route when it has a setter, and a POST for
 * methods marked RestAction. Collections get indexed item GET/DELETE, a PUT on the collection url
 * to add, and a count GET. Nested objects and item types recurse with delegates that walk down
 * from the root model on each request. Mutating handlers watch the model for change events and
 * reply with the wrapped model if it changed, otherwise with the operation's result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal static class ControllerExtensions
	{
		/// <summary>
		/// One static serializer instance serves every Json reply.
		/// </summary>
		private static readonly JsonSerializer2 Serializer = new JsonSerializer2();

		public static T Param<T>(this IRequestContext req, string name)
		{
			return (T)ValueConverter.ConvertTo(req.RouteData.Values[name], typeof(T));
		}

		public static void Text(this IRequestContext req, string text)
		{
			req.Text(text, HttpStatusCode.OK);
		}

		public static void Text(this IRequestContext req, string text, HttpStatusCode status)
		{
			HostContext httpContext = req.HttpContext;
			httpContext.Response.StatusCode = (int)status;
			httpContext.Response.ContentType = StringResolver.GetString(60063);
			httpContext.Response.Write(text);
		}

		public static void Json(this IRequestContext req, object data)
		{
			HostContext httpContext = req.HttpContext;
			httpContext.Response.StatusCode = 200;
			httpContext.Response.ContentType = StringResolver.GetString(60013);
			Serializer.Serialize(httpContext.Response.Output, new DataEnvelope<object>(data));
		}

		/// <summary>
		/// Disposing the reader also disposes the request input stream. A body that does not
		/// deserialize to a dictionary makes the cast throw.
		/// </summary>
		public static IDictionary<string, object> ParseJson(this IRequestContext req)
		{
			using (StreamReader textReader = new StreamReader(req.HttpContext.Request.InputStream))
			{
				return (IDictionary<string, object>)JsonDeserializer.Deserialize(textReader);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class ExcludeFromRestAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class RestActionAttribute : Attribute
	{
	}

	internal static class RestExtensions
	{
		/// <summary>
		/// One instance is created per Rest call, so its counter is shared by every collection
		/// level in that model's tree. NextIndex returns the current value and then increments it,
		/// giving 0, 1, 2 and so on.
		/// </summary>
		private sealed class ModelProvider<T>
		{
			public int index;

			public Func<IRequestContext, T> getModel;

			internal int NextIndex()
			{
				return index++;
			}

			internal object GetInstance(IRequestContext req)
			{
				return getModel(req);
			}

			internal object GetModel(IRequestContext req)
			{
				return getModel(req);
			}
		}

		/// <summary>
		/// AcceptsType asks whether a candidate such as IEnumerable&lt;X&gt; can be assigned from
		/// the stored type.
		/// </summary>
		private sealed class TypeMatcher
		{
			public Type type;

			internal bool AcceptsType(Type x)
			{
				return x.IsAssignableFrom(type);
			}
		}

		/// <summary>
		/// Holds the per-level state: the url prefix, the reflected type, the delegate that fetches
		/// this level's instance, and the root model delegate used for change tracking.
		/// </summary>
		private sealed class RestContext
		{
			public Func<IRequestContext, object> getInstance;

			public string url;

			public Type type;

			public RouteModuleBase app;

			public Func<IRequestContext, object> getModel;

			public Func<int> nextIndex;

			internal void WriteInstance(IRequestContext req)
			{
				req.Json(getInstance(req));
			}

			/// <summary>
			/// Routes are url plus the property name. A null compiled setter means the property
			/// gets only a GET route.
			/// </summary>
			internal void RegisterProperty(PropertyInfo prop)
			{
				PropertyBinding binding = new PropertyBinding();
				binding.context = this;
				binding.prop = prop;
				binding.getter = DelegateCompiler.CompileGetter(type, binding.prop);
				binding.setter = DelegateCompiler.CompileSetter(type, binding.prop);
				binding.propertyInstance = binding.GetPropertyValue;
				string text = Combine(url, binding.prop.Name);
				app.Get(text, binding.WritePropertyValue);
				if (binding.setter != null)
				{
					app.Update(text, binding.UpdatePropertyValue);
				}
				// Collections are tested first because they are reference types too, and IsObject
				// would otherwise send them through the plain object path.
				if (IsCollection(binding.prop.PropertyType))
				{
					RestCollection(app, text, binding.prop.PropertyType, nextIndex, binding.propertyInstance, getModel);
				}
				else if (IsObject(binding.prop.PropertyType))
				{
					// The nested level fetches its instance by reading this property from the
					// parent instance on every request.
					RestImpl(app, text, binding.prop.PropertyType, nextIndex, binding.propertyInstance, getModel);
				}
			}

			internal void RegisterMethod(MethodInfo method)
			{
				MethodBinding binding = new MethodBinding();
				binding.context = this;
				binding.method = method;
				binding.call = DelegateCompiler.CompileMethod(type, binding.method);
				// All RestAction methods of one type register on the same url.
				app.Post(url, binding.InvokeMethod);
			}
		}

		private sealed class PropertyBinding
		{
			public Func<object, object> getter;

			public Func<IRequestContext, object> propertyInstance;

			public PropertyInfo prop;

			public Action<object, object> setter;

			public RestContext context;

			internal object GetPropertyValue(IRequestContext req)
			{
				object arg = context.getInstance(req);
				return getter(arg);
			}

			internal void WritePropertyValue(IRequestContext req)
			{
				req.Json(propertyInstance(req));
			}

			/// <summary>
			/// The body field named by the resolver string is used. When it is absent, the type
			/// default applies: null for string and Activator.CreateInstance for other types. The
			/// detector is attached before the setter runs, so change events raised by the setter
			/// are seen. The reply is the model envelope or null.
			/// </summary>
			internal void UpdatePropertyValue(IRequestContext req)
			{
				IDictionary<string, object> iDictionary = req.ParseJson();
				Func<bool> func = ChangesDetector(req, context.getModel);
				object instance = context.getInstance(req);
				object defaultValue = GetDefaultValue(prop.PropertyType);
				object value = SequenceExtensions.Get(iDictionary, StringResolver.GetString(58789), defaultValue, prop.PropertyType);
				setter(instance, value);
				req.Json(func() ? ModelPayload(req, context.getModel) : null);
			}
		}

		private sealed class MethodBinding
		{
			public MethodInfo method;

			public Func<object, object[], object> call;

			public RestContext context;

			/// <summary>
			/// Arguments are bound from the request against the method's declared parameters before
			/// the call.
			/// </summary>
			internal void InvokeMethod(IRequestContext req)
			{
				Func<bool> func = ChangesDetector(req, context.getModel);
				object[] parameters = ArgumentBinding.ParseArgs(req, method.GetParameters());
				object instance = context.getInstance(req);
				object value = call(instance, parameters);
				req.Json(func() ? ModelPayload(req, context.getModel) : value);
			}
		}

		private sealed class CollectionBinding
		{
			public string indexName;

			public Func<IRequestContext, object> getInstance;

			public Func<object, int, object> indexer;

			public Func<IRequestContext, object> getItem;

			public Func<IRequestContext, object> getModel;

			public MethodInfo addMethod;

			public Func<object, int, object> remove;

			internal object GetItemAt(IRequestContext req)
			{
				// The route parameter name is unique per collection level, so nested indices don't
				// collide.
				int param = req.Param<int>(indexName);
				object instance = getInstance(req);
				return indexer(instance, param);
			}

			internal void WriteItem(IRequestContext req)
			{
				req.Json(getItem(req));
			}

			internal void RemoveItem(IRequestContext req)
			{
				Func<bool> func = ChangesDetector(req, getModel);
				int param = req.Param<int>(indexName);
				object instance = getInstance(req);
				object value = remove(instance, param);
				req.Json(func() ? ModelPayload(req, getModel) : value);
			}
		}

		private sealed class AddBinding
		{
			public Func<object, object[], object> add;

			public CollectionBinding collection;

			internal void AddItem(IRequestContext req)
			{
				// The add method was found by the name from the resolver and is invoked with
				// arguments parsed against its parameters.
				Func<bool> func = ChangesDetector(req, collection.getModel);
				object[] pars = ArgumentBinding.ParseArgs(req, collection.addMethod.GetParameters());
				object instance = collection.getInstance(req);
				object value = add(instance, pars);
				req.Json(func() ? ModelPayload(req, collection.getModel) : value);
			}
		}

		private sealed class CountBinding
		{
			public Func<object, object> count;

			public CollectionBinding collection;

			internal void WriteCount(IRequestContext req)
			{
				object instance = collection.getInstance(req);
				req.Json(count(instance));
			}
		}

		/// <summary>
		/// HasChanged detaches the handler before returning, so every detector's function must be
		/// called once to stop the model from keeping the tracker alive.
		/// </summary>
		private sealed class ChangeTracker
		{
			public bool changed;

			public IModelNotifier model;

			public Action handler;

			internal void MarkChanged()
			{
				changed = true;
			}

			internal bool HasChanged()
			{
				model.ModelChanged -= handler;
				return changed;
			}
		}

		/// <summary>
		/// The root level's instance and model are the same object, both returned by getModel.
		/// </summary>
		public static RouteModuleBase Rest<T>(this RouteModuleBase app, string modelUrl, Func<IRequestContext, T> getModel)
		{
			ModelProvider<T> provider = new ModelProvider<T>();
			provider.index = 0;
			provider.getModel = getModel;
			return app.RestImpl(modelUrl, typeof(T), provider.NextIndex, provider.GetInstance, provider.GetModel);
		}

		private static object ModelPayload(IRequestContext req, Func<IRequestContext, object> instance)
		{
			return new ModelEnvelope<object>(instance(req));
		}

		private static RouteModuleBase RestImpl(this RouteModuleBase app, string url, Type type, Func<int> nextIndex, Func<IRequestContext, object> getInstance, Func<IRequestContext, object> getModel)
		{
			RestContext context = new RestContext();
			context.getInstance = getInstance;
			context.url = url;
			context.type = type;
			context.app = app;
			context.getModel = getModel;
			context.nextIndex = nextIndex;
			context.app.Get(context.url, context.WriteInstance);
			// Order matters only for registration: the instance GET first, then properties, then
			// RestAction methods.
			context.type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where((PropertyInfo p) => FilterProperty(p)).ToList()
				.ForEach(context.RegisterProperty);
			context.type.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where((MethodInfo m) => m.GetAttribute<RestActionAttribute>(inherit: true) != null)
				.ToList()
				.ForEach(context.RegisterMethod);
			return context.app;
		}

		private static void RestCollection(this RouteModuleBase app, string url, Type type, Func<int> nextIndex, Func<IRequestContext, object> getInstance, Func<IRequestContext, object> getModel)
		{
			CollectionBinding binding = new CollectionBinding();
			binding.getInstance = getInstance;
			binding.getModel = getModel;
			// The counter makes the name unique. If the counter gives 0, the name is the prefix
			// followed by "0", and the next nested collection uses "1".
			binding.indexName = StringResolver.GetString(59945) + nextIndex();
			string pattern = Combine(url, string.Format(StringResolver.GetString(59950), binding.indexName));
			binding.getItem = binding.GetItemAt;
			binding.indexer = DelegateCompiler.CompileIndexer(type);
			// Each route is added only if the type supports it: item GET needs an indexer, PUT
			// needs the add method, DELETE needs RemoveAt, and the count GET needs a non-indexed
			// property of that name.
			if (binding.indexer != null)
			{
				app.Get(pattern, binding.WriteItem);
			}
			binding.addMethod = type.GetMethod(StringResolver.GetString(59942));
			if (binding.addMethod != null)
			{
				AddBinding adder = new AddBinding();
				adder.collection = binding;
				adder.add = DelegateCompiler.CompileMethod(type, adder.collection.addMethod);
				app.Put(url, adder.AddItem);
			}
			binding.remove = DelegateCompiler.CompileRemoveAt(type);
			if (binding.remove != null)
			{
				app.Delete(pattern, binding.RemoveItem);
			}
			PropertyInfo property = type.GetProperty(StringResolver.GetString(59962), BindingFlags.Instance | BindingFlags.Public);
			if (property != null && property.GetIndexParameters().Length == 0)
			{
				CountBinding counter = new CountBinding();
				counter.collection = binding;
				counter.count = DelegateCompiler.CompileGetter(type, property);
				// The same resolver string names both the property and its route segment.
				app.Get(Combine(url, StringResolver.GetString(59962)), counter.WriteCount);
			}
			// Item objects recurse under the indexed pattern, using GetItemAt as their instance
			// delegate.
			Type type2 = GetItemType(type);
			if (IsObject(type2))
			{
				RestImpl(app, pattern, type2, nextIndex, binding.getItem, binding.getModel);
			}
		}

		/// <summary>
		/// A model that is not an IModelNotifier gives a detector that always returns false, so
		/// handlers reply with their own result.
		/// </summary>
		private static Func<bool> ChangesDetector(IRequestContext req, Func<IRequestContext, object> getModel)
		{
			ChangeTracker tracker = new ChangeTracker();
			object obj = getModel(req);
			if (!(obj is IModelNotifier model))
			{
				return () => false;
			}
			tracker.model = model;
			tracker.changed = false;
			tracker.handler = tracker.MarkChanged;
			tracker.model.ModelChanged += tracker.handler;
			return tracker.HasChanged;
		}

		/// <summary>
		/// Indexers and properties marked ExcludeFromRest or JsonIgnore get no routes.
		/// </summary>
		private static bool FilterProperty(PropertyInfo p)
		{
			if (p.GetIndexParameters().Length != 0)
			{
				return false;
			}
			if (p.GetAttribute<ExcludeFromRestAttribute>(inherit: true) != null)
			{
				return false;
			}
			if (p.GetAttribute<JsonIgnoreAttribute>(inherit: true) != null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Joins with the resolver separator unless the prefix already ends with it. An empty or
		/// null prefix returns the suffix unchanged.
		/// </summary>
		private static string Combine(string prefix, string suffix)
		{
			if (!string.IsNullOrEmpty(prefix))
			{
				if (prefix.EndsWith(StringResolver.GetString(59933)))
				{
					return prefix + suffix;
				}
				return prefix + StringResolver.GetString(59933) + suffix;
			}
			return suffix;
		}

		private static object GetDefaultValue(Type type)
		{
			if (!(type == typeof(string)))
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}

		/// <summary>
		/// Any non-null reference type except string counts, including arrays and interfaces.
		/// </summary>
		private static bool IsObject(Type type)
		{
			if (type == null)
			{
				return false;
			}
			if (type.IsValueType)
			{
				return false;
			}
			if (type == typeof(string))
			{
				return false;
			}
			return true;
		}

		private static bool IsCollection(Type type)
		{
			if (type != null)
			{
				return type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);
			}
			return false;
		}

		/// <summary>
		/// The search runs in order: arrays, then the type's own generic arguments, then each
		/// interface recursively, then base types up to object. For List&lt;int&gt;,
		/// IEnumerable&lt;int&gt; is assignable, so it is returned at the generic step.
		/// </summary>
		private static Type FindEnumerableInterface(Type type)
		{
			TypeMatcher matcher = new TypeMatcher();
			matcher.type = type;
			if (matcher.type != null && matcher.type != typeof(string))
			{
				if (matcher.type.IsArray)
				{
					return typeof(IEnumerable<>).MakeGenericType(matcher.type.GetElementType());
				}
				if (matcher.type.IsGenericType)
				{
					Type type2 = matcher.type.GetGenericArguments().Select(delegate(Type x)
					{
						return typeof(IEnumerable<>).MakeGenericType(x);
					})
						.FirstOrDefault(matcher.AcceptsType);
					if (type2 != null)
					{
						return type2;
					}
				}
				Type[] interfaces = matcher.type.GetInterfaces();
				if (interfaces.Length != 0)
				{
					Type type3 = interfaces.Select(FindEnumerableInterface).FirstOrDefault((Type x) => x != null);
					if (type3 != null)
					{
						return type3;
					}
				}
				if (matcher.type.BaseType != null && matcher.type.BaseType != typeof(object))
				{
					return FindEnumerableInterface(matcher.type.BaseType);
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when only non-generic IEnumerable is found, so IsObject rejects it and no
		/// item routes recurse.
		/// </summary>
		private static Type GetItemType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetElementType();
			}
			Type type2 = FindEnumerableInterface(type);
			if (!(type2 != null))
			{
				return null;
			}
			return type2.GetGenericArguments()[0];
		}
	}
}
