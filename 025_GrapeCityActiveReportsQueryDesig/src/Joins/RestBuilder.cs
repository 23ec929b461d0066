/*
 * Exposes an object model as REST routes built by reflection. Rest maps a root type, and
 * MapResource registers a GET for the object, a GET and possibly an update route for each public
 * non-indexed property, and a POST for each method marked RestMethod. It then recurses into
 * properties whose types are collections or other reference types. MapCollection adds routes for
 * item access, Add, RemoveAt and Count, and then recurses into the item type. No route holds an
 * instance: each request resolves its target by chaining getters down from the root. Mutating
 * routes watch ModelChanged on the root model and, when it fired, return the wrapped model instead
 * of the call's result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
using GrapeCity.Data.ExpressionInfo.Compilation;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal static class RestBuilder
{
    /// <summary>
    /// The index counter is shared by every collection nested under this root, so each collection
    /// gets a distinct route parameter name (i0, i1, ...). The same getModel resolves both the root
    /// instance and the model whose changes are tracked.
    /// </summary>
    public static RouteHost Rest<T>(this RouteHost host, string url, Func<IRequestContext, T> getModel)
    {
        int index = 0;
        return host.MapResource(url, typeof(T), 
            delegate
            {
                return index++;
            }, 
            (IRequestContext context) => getModel(context), 
            (IRequestContext context) => getModel(context));
    }

    /// <summary>
    /// Resolves the model again for this request and wraps it in a ModelEnvelope; mutating routes
    /// send this in place of their own result when a change was tracked.
    /// </summary>
    private static object WrapModel(IRequestContext context, Func<IRequestContext, object> getModel)
    {
        return new ModelEnvelope<object>(getModel(context));
    }

    /// <summary>
    /// Registers the routes for one object type at url. getInstance walks from the root to this
    /// object for a given request, and nextIndex is passed down so that nested collections can name
    /// their index parameters.
    /// </summary>
    private static RouteHost MapResource(this RouteHost host, string url, Type type, Func<int> nextIndex, Func<IRequestContext, object> getInstance, Func<IRequestContext, object> getModel)
    {
        host.Get(url, delegate(IRequestContext context)
        {
            context.Json(getInstance(context));
        });
        (from p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
            where IsRestProperty(p)
            select p).ToList().ForEach(delegate(PropertyInfo prop)
        {
            // A property route is the parent url joined to the property name; for example, "model"
            // and "Columns" give "model/Columns".
            string text = CombineUrl(url, prop.Name);
            Func<object, object> getter = ExpressionCompiler.CompileGetter(type, prop);
            // When the compiled setter comes back null, no update route is registered for the
            // property.
            Action<object, object> setter = MemberCompiler.CompileSetter(type, prop);
            // Chains this property's getter onto the parent's resolver, so nested routes reach
            // their value through every ancestor on each request.
            Func<IRequestContext, object> propertyInstance = (IRequestContext context) => getter(getInstance(context));
            host.Get(text, delegate(IRequestContext context)
            {
                context.Json(propertyInstance(context));
            });
            if (setter != null)
            {
                host.Update(text, delegate(IRequestContext context)
                {
                    IDictionary<string, object> newValue = context.ParseJson();
                    // Tracking starts before the instance is resolved and the setter runs, so a
                    // ModelChanged raised by the assignment is counted.
                    Func<bool> func = TrackChanges(context, getModel);
                    object instance = getInstance(context);
                    // CreateDefault supplies the fallback passed along with the "value" key: null
                    // for strings, otherwise a new instance of the type, such as 0 for int.
                    // Activator throws for reference types that lack a parameterless constructor.
                    object obj = CreateDefault(prop.PropertyType);
                    object value = CollectionExtensions.Get(newValue, "value", obj, prop.PropertyType);
                    setter(instance, value);
                    // An update replies with the wrapped model if a change fired, and with null
                    // otherwise.
                    context.Json(func() ? WrapModel(context, getModel) : null);
                });
            }
            // The collection test comes first because collections are also reference types; a
            // string or value-type property matches neither branch and gets only its GET and
            // update routes.
            if (IsCollectionType(prop.PropertyType))
            {
                host.MapCollection(text, prop.PropertyType, nextIndex, propertyInstance, getModel);
            }
            else if (IsObjectType(prop.PropertyType))
            {
                host.MapResource(text, prop.PropertyType, nextIndex, propertyInstance, getModel);
            }
        });
        (from m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            where NameValueExtensions.GetAttribute<RestMethodAttribute>(m, true) != null
            select m).ToList().ForEach(delegate(MethodInfo method)
        {
            Func<object, object[], object> call = ExpressionCompiler.CompileMethod(type, method);
            // Marked methods are bound as POST on the object's own url, with no method name in the
            // path; their arguments are read from the JSON body by parameter name.
            host.Post(url, delegate(IRequestContext context)
            {
                Func<bool> func = TrackChanges(context, getModel);
                object[] args = context.ParseArgs(method.GetParameters());
                object instance = getInstance(context);
                object value = call(instance, args);
                // Replies with the wrapped model when the call raised ModelChanged, and otherwise
                // with the method's return value.
                context.Json(func() ? WrapModel(context, getModel) : value);
            });
        });
        return host;
    }

    /// <summary>
    /// Registers routes for a collection at url: GET and DELETE on the item url, PUT to add, and
    /// GET on url/Count, followed by the item type's own routes under the item url. Each route is
    /// added only if the type supplies the matching indexer, Add method, RemoveAt or Count.
    /// </summary>
    private static void MapCollection(this RouteHost host, string url, Type type, Func<int> nextIndex, Func<IRequestContext, object> getInstance, Func<IRequestContext, object> getModel)
    {
        Func<object, int, object> indexer = MemberCompiler.CompileIndexer(type);
        // nextIndex is called once for each mapped collection; for example, the first one gets
        // "i0", so its item url is url + "/{i0}", and the next collection mapped uses i1.
        string indexName = "i" + nextIndex().ToString();
        string itemUrl = CombineUrl(url, string.Format("{{{0}}}", indexName));
        // Reads the index from the route and applies it to the freshly resolved collection. The
        // same delegate serves the item routes and also acts as the resolver for the item type's
        // nested routes.
        Func<IRequestContext, object> getItem = delegate(IRequestContext context)
        {
            int integer = context.Param<int>(indexName);
            object instance = getInstance(context);
            return indexer(instance, integer);
        };
        if (indexer != null)
        {
            host.Get(itemUrl, delegate(IRequestContext context)
            {
                context.Json(getItem(context));
            });
        }
        // GetMethod by name alone throws AmbiguousMatchException when the type has more than one
        // public Add overload.
        MethodInfo addMethod = type.GetMethod("Add");
        if (addMethod != null)
        {
            Func<object, object[], object> add = ExpressionCompiler.CompileMethod(type, addMethod);
            // Adding uses PUT on the collection url itself, and the body keys are matched to Add's
            // parameter names.
            host.Put(url, delegate(IRequestContext context)
            {
                Func<bool> func = TrackChanges(context, getModel);
                object[] args = context.ParseArgs(addMethod.GetParameters());
                object instance = getInstance(context);
                object value = add(instance, args);
                context.Json(func() ? WrapModel(context, getModel) : value);
            });
        }
        Func<object, int, object> remove = MemberCompiler.CompileRemoveAt(type);
        if (remove != null)
        {
            host.Delete(itemUrl, delegate(IRequestContext context)
            {
                Func<bool> func = TrackChanges(context, getModel);
                int integer = context.Param<int>(indexName);
                object instance = getInstance(context);
                object value = remove(instance, integer);
                context.Json(func() ? WrapModel(context, getModel) : value);
            });
        }
        PropertyInfo property = type.GetProperty("Count", BindingFlags.Instance | BindingFlags.Public);
        // Only a public Count property without index parameters gets a route.
        if (property != null && property.GetIndexParameters().Length == 0)
        {
            Func<object, object> count = ExpressionCompiler.CompileGetter(type, property);
            host.Get(CombineUrl(url, "Count"), delegate(IRequestContext context)
            {
                object instance = getInstance(context);
                context.Json(count(instance));
            });
        }
        // For a collection without a generic IEnumerable, GetItemType returns null and
        // IsObjectType rejects it; value-type items are skipped too, so no item resource is mapped
        // in either case.
        Type itemType = GetItemType(type);
        if (IsObjectType(itemType))
        {
            host.MapResource(itemUrl, itemType, nextIndex, getItem, getModel);
        }
    }

    /// <summary>
    /// Subscribes to ModelChanged now; the returned function unsubscribes and reports whether any
    /// change fired. It must be called exactly once, or the handler stays attached. Models that are
    /// not IModelNotifier always report false.
    /// </summary>
    private static Func<bool> TrackChanges(IRequestContext context, Func<IRequestContext, object> getModel)
    {
        object obj = getModel(context);
        IModelNotifier model = obj as IModelNotifier;
        if (model == null)
        {
            return () => false;
        }
        // The handler and the returned function capture the same local flag, so each call to
        // TrackChanges has its own flag.
        bool changed = false;
        Action handler = delegate
        {
            changed = true;
        };
        model.ModelChanged += handler;
        return delegate
        {
            model.ModelChanged -= handler;
            return changed;
        };
    }

    /// <summary>
    /// Indexers and properties marked RestIgnore or SerializationIgnore get no routes.
    /// </summary>
    private static bool IsRestProperty(PropertyInfo property)
    {
        if (property.GetIndexParameters().Length != 0)
        {
            return false;
        }
        if (NameValueExtensions.GetAttribute<RestIgnoreAttribute>(property, true) != null)
        {
            return false;
        }
        if (NameValueExtensions.GetAttribute<SerializationIgnoreAttribute>(property, true) != null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Joins the parts with exactly one slash: "a" and "b" give "a/b", "a/" and "b" also give
    /// "a/b", and an empty base gives "b". A leading slash on part is kept.
    /// </summary>
    private static string CombineUrl(string baseUrl, string part)
    {
        if (string.IsNullOrEmpty(baseUrl))
        {
            return part;
        }
        if (!baseUrl.EndsWith("/"))
        {
            return baseUrl + "/" + part;
        }
        return baseUrl + part;
    }

    private static object CreateDefault(Type type)
    {
        if (type == typeof(string))
        {
            return null;
        }
        return Activator.CreateInstance(type);
    }

    /// <summary>
    /// Any non-null reference type other than string counts, including arrays, interfaces and
    /// collections.
    /// </summary>
    private static bool IsObjectType(Type type)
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

    /// <summary>
    /// Any type that implements non-generic IEnumerable, except string, counts, so arrays and
    /// dictionaries qualify.
    /// </summary>
    private static bool IsCollectionType(Type type)
    {
        if (type != null && (type != typeof(string)) & typeof(IEnumerable).IsAssignableFrom(type))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Finds the closed IEnumerable&lt;T&gt; a type implements, checking in order: arrays by
    /// element type, then the type's own generic arguments, then each interface recursively, and
    /// finally the base class chain up to but excluding object. For List&lt;int&gt;,
    /// IEnumerable&lt;int&gt; is assignable from the type, so the second step returns it. String
    /// and types with no generic IEnumerable give null.
    /// </summary>
    private static Type FindEnumerableType(Type type)
    {
        if (type == null || type == typeof(string))
        {
            return null;
        }
        if (type.IsArray)
        {
            return typeof(IEnumerable<>).MakeGenericType(type.GetElementType());
        }
        if (type.IsGenericType)
        {
            Type enumerableType = type.GetGenericArguments()
                .Select((Type argument) => typeof(IEnumerable<>).MakeGenericType(argument))
                .FirstOrDefault((Type candidate) => candidate.IsAssignableFrom(type));
            if (enumerableType != null)
            {
                return enumerableType;
            }
        }
        Type[] interfaces = type.GetInterfaces();
        if (interfaces.Length != 0)
        {
            Type interfaceType = interfaces
                .Select(FindEnumerableType)
                .FirstOrDefault((Type candidate) => candidate != null);
            if (interfaceType != null)
            {
                return interfaceType;
            }
        }
        if (type.BaseType != null && type.BaseType != typeof(object))
        {
            return FindEnumerableType(type.BaseType);
        }
        return null;
    }

    /// <summary>
    /// Arrays give their element type directly; otherwise the result is the one generic argument of
    /// the IEnumerable&lt;T&gt; found, so List&lt;Table&gt; gives Table.
    /// </summary>
    private static Type GetItemType(Type type)
    {
        if (type.IsArray)
        {
            return type.GetElementType();
        }
        Type enumerableType = FindEnumerableType(type);
        if (enumerableType == null)
        {
            return null;
        }
        return enumerableType.GetGenericArguments()[0];
    }
}
