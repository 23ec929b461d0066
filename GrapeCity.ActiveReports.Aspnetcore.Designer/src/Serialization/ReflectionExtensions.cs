/*
 * Takes a property-access expression such as x => x.Name and returns either the property's name or
 * a compiled setter for it. A writable property gets an assignment lambda built with expression
 * trees. A read-only property whose type implements IList gets a setter that clears the existing
 * list and refills it from the given sequence. Any other read-only property throws.
 * GetItemTypeOfIndexedCollection supplies the element type that is used to pick a strongly typed
 * Add method.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class ReflectionExtensions
    {
        public static string GetPropertyName<TObj, TProp>(this Expression<Func<TObj, TProp>> getter)
        {
            // Throws InvalidCastException unless the lambda body is a plain member access, for
            // example when it is a method call or a boxing conversion.
            return ((MemberExpression) getter.Body).Member.Name;
        }

        public static Action<TObj, TProp> ConvertToSetter<TObj, TProp>(this Expression<Func<TObj, TProp>> getter)
        {
            var body = (MemberExpression) getter.Body;

            var name = body.Member.Name;
            // The member is looked up again by name on its declaring type and cast to
            // PropertyInfo, so a field access throws InvalidCastException here.
            var propInfo = (PropertyInfo) body.Member.DeclaringType.GetMember(body.Member.Name)[0];
            if (!propInfo.CanWrite)
            {
                if (typeof(IList).IsAssignableFrom(propInfo.PropertyType))
                {
                    var collectionType = propInfo.PropertyType;
                    var getterFn = getter.Compile();
                    // The lookup looks for a public Add whose single parameter matches the int
                    // indexer's type. For List<string> that is Add(string). When there is no typed
                    // indexer, the item type is null, no Add matches, and the untyped IList.Add
                    // path below is used.
                    var addMethodInfo = collectionType.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(b => b.Name == "Add" && b.GetParameters().Length == 1 && b.GetParameters()[0].ParameterType == GetItemTypeOfIndexedCollection(collectionType));
                    if (addMethodInfo != null)
                    {
                        var elemType = addMethodInfo.GetParameters()[0].ParameterType;
                        // Only reference element types take the compiled path. For List<int>,
                        // elemType is int, so the code falls through to IList.Add, which boxes
                        // each item.
                        if (elemType.IsClass)
                        {
                            var collectionParameter = Expression.Parameter(typeof(object), "collection");
                            var itemParameter = Expression.Parameter(typeof(object), "item");
                            // Expression.TypeAs turns an item that is not an elemType into null
                            // instead of throwing, so such an item is added as null.
                            var add = Expression.Lambda<Action<object, object>>(Expression.Call(Expression.TypeAs(collectionParameter, collectionType), addMethodInfo, Expression.TypeAs(itemParameter, elemType)), collectionParameter, itemParameter).Compile();
                            return (obj, prop) =>
                            {
                                // The getter is called on every set, so the setter fills whatever
                                // list instance the object holds at that moment. A null list, or a
                                // value that is not IEnumerable, throws. Clearing first makes the
                                // set replace the contents instead of appending to them.
                                if (getterFn(obj) is IList collection &&
                                    prop is IEnumerable enumerable)
                                {
                                    collection.Clear();
                                    foreach (var item in enumerable)
                                        add(collection, item);
                                }
                                else
                                    throw new InvalidOperationException("Collection was expected");
                            };
                        }
                    }
                    return (obj, prop) =>
                    {
                        if (getterFn(obj) is IList collection &&
                            prop is IEnumerable enumerable)
                        {
                            collection.Clear();
                            // Relies on the list's own IList.Add to reject items of the wrong
                            // type.
                            foreach (var item in enumerable)
                                collection.Add(item);
                        }
                        else
                            throw new InvalidOperationException("Collection was expected");
                    };
                }

                throw new Exception($"{getter} have to be writable");
            }

            var obj = Expression.Parameter(typeof(TObj), "obj");
            var prop = Expression.Parameter(typeof(TProp), "prop");
            // Covers x => x.Prop and x => x.Parent.Prop. In the second case the target is rebuilt
            // as obj.Parent and then assigned.
            var parentPropInfo = body.Expression as MemberExpression;
            Expression leftOperand;
            if (parentPropInfo == null)
            {
                leftOperand = obj;
            }
            else
            {
                leftOperand = Expression.Property(obj, parentPropInfo.Member.Name);
            }

            var lambda = Expression.Lambda<Action<TObj, TProp>>(Expression.Assign(Expression.Property(leftOperand, name), prop), obj, prop);
            return lambda.Compile();
        }

        private static Type GetItemTypeOfIndexedCollection(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            // Returns null for types that are not IList, and for lists whose only indexer returns
            // object, such as ArrayList.
            if (typeof(IList).IsAssignableFrom(type))
            {
                foreach (var p in type.GetProperties())
                    if ("Item" == p.Name  && typeof(object) != p.PropertyType )
                    {
                        var indexParameters = p.GetIndexParameters();
                        // Only an indexer taking a single int counts, which skips indexers keyed
                        // by string or by several parameters.
                        if (1 == indexParameters.Length && typeof(int) == indexParameters[0].ParameterType)
                        {
                            return p.PropertyType;
                        }
                    }
            }
            return null;
        }
    }
}
