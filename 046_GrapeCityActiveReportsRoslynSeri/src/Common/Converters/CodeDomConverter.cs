/*
 * Turns report objects into descriptor trees and back, using reflection and component-model
 * metadata. Encode registers each object with the manager before visiting its properties. It then
 * writes each visible property as a constant, an enum member, a collection or a nested descriptor
 * built by the converter the manager picks for the value's type, and adds event hookups as handler
 * descriptors. Decode asks the manager to create the instance, then SetProperties assigns values
 * resolved by GetValue, which memoizes nested objects in a shared descriptor-to-instance map and
 * hands each to its own converter. Encoding skips properties whose visibility is Hidden, including
 * ones still equal to their DefaultValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Converters
{
    /// <summary>
    /// Base converter; derived converters override Encode, Decode or the name methods and reuse the
    /// rest.
    /// </summary>
    public class CodeDomConverter : ICodeDomConverter
    {
        /// <summary>
        /// Yields the Name property only when it is a constant holding a string; a missing Name, a
        /// non-constant value or a non-string constant gives null.
        /// </summary>
        public virtual string DecodeComponentName(ObjectDescriptor component)
        {
            var prop = component.GetProperty("Name");
            if(prop?.Value is ConstDescriptor c)
            {
                return c.Value as string;
            }

            return null;
        }

        /// <summary>
        /// Returns null when there is no descriptor, no target type, or the manager creates no
        /// instance.
        /// </summary>
        public virtual object Decode(CodeDomDecodingContext ctx, ObjectDescriptor descr)
        {
            if(descr == null || ctx.Type == null)
            {
                return null;
            }

            var type = ctx.Type;
            var map = ctx.Map;
            var serManager = ctx.Manager;

            var type1 = type;
            var name = descr.Name;
            var arr = descr.ConstructorArguments;
            // Constructor arguments go through GetValue with the same map, so a nested object
            // argument is decoded once and shared.
            var parameters = arr != null ? arr.Select(arg => GetValue(ctx, arg, map)).ToArray() : default;
            
            var instance = serManager.CreateInstance(type1, name, parameters);
            if(instance == null)
            {
                return null;
            }


            var support = instance as ISupportInitialize;
            // A root descriptor's Base properties are applied first, with the designer host turned
            // off, so the descriptor's own values assigned next win over them.
            if(descr is RootObjectDescriptor rd)
            {
                // Fill in properties from the base object 
                ctx.Manager.UseDesignerHost = false;
                support?.BeginInit();
                SetProperties(ctx, rd.Base, instance, type, map);
                support?.EndInit();
                ctx.Manager.UseDesignerHost = true;
            }

            // BeginInit/EndInit bracket the assignments so an ISupportInitialize instance receives
            // them as one batch.
            support?.BeginInit();
            SetProperties(ctx, descr, instance, type, map);
            support?.EndInit();

            // A localized descriptor switches the manager state to localizable, which Encode later
            // reads when classifying properties.
            if(descr.Localized)
            {
                ctx.Manager.State.Localizable = true;
            }

            return instance;
        }

        /// <summary>
        /// Name may list several comma-separated members, as Enum.ToString writes for flags. Names
        /// that aren't members of the enum are dropped, so "A, X" with only A defined parses as A,
        /// and a list with no known names gives null. A non-property member or an owner that
        /// doesn't resolve to an enum also gives null.
        /// </summary>
        private static object GetEnumValue(CodeDomDecodingContext ctx, MemberDescriptor memberDescriptor)
        {
            if(memberDescriptor == null)
            {
                return null;
            }

            if(memberDescriptor.MemberType != MemberTypes.Property)
            {
                return null;
            }

            var enumType = ctx.Manager.GetType(memberDescriptor.Owner);
            if(enumType == null)
            {
                return null;
            }

            if(!enumType.IsEnum)
            {
                return null;
            }

            var enumMembers = Enum.GetNames(enumType);
            var enumMemberNames = string.Join(", ", memberDescriptor.Name.Split(',').Select(x => x.Trim()).Where(x => enumMembers.Contains(x)));
            if(string.IsNullOrEmpty(enumMemberNames))
            {
                return null;
            }
            
            return Enum.Parse(enumType, enumMemberNames);
        }

        private void SetProperties(CodeDomDecodingContext ctx, ObjectDescriptor descr, object result, Type type, Dictionary<BaseDescriptor, object> map)
        {
            // Ordering on the negated test puts Name first, because false sorts before true, so
            // the instance is named before its other properties; own properties are skipped.
            var descProperties = descr.Properties.OrderBy(x => !("Name" == x.Name)).Where(x => !x.IsOwnProperty).ToList();
            
            var props = GetComponentProperties(ctx.Manager, result);
            foreach(var descProperty in descProperties)
            {
                // A descriptor entry with no matching component property is tried as an event.
                var prop = props.FirstOrDefault(x => x.Name == descProperty.Name);

                // handle events
                if(prop == null)
                {
                    EventInfo eventInfo = type.GetEvent(descProperty.Name);
                    if(eventInfo != null)
                    {
                        // Only the shape Encode writes for events is recognised: a handler object
                        // with one constructor argument that is a property member owned by "this",
                        // whose Name is the handler method.
                        if(descProperty.Value is ObjectDescriptor obj && obj.ConstructorArguments.Length == 1)
                        {
                            if(obj.ConstructorArguments[0] is MemberDescriptor md && md.MemberType == MemberTypes.Property && md.Owner == "this")
                            {
                                ctx.SetEventHandlerValue(result, eventInfo, md.Name);
                            }
                        }
                    }
                    continue;
                }

                // Content properties are filled in place on the existing value; any other writable
                // property, whatever its visibility, is replaced by the decoded value.
                var visibility = GetPropertySerializationVisibility(result, prop);
                if(visibility == DesignerSerializationVisibility.Content)
                {
                    // Get value to fill in
                    var res = prop.GetValue(result);
                    if(res != null)
                    {
                        var objProp = descProperty.Value as ObjectDescriptor;
                        if(objProp != null)
                        {
                            // A nested object descriptor is applied to the object the property
                            // already holds, not to a new instance.
                            SetProperties(ctx, objProp, res, res.GetType(), map);
                        }
                        else if(descProperty.Value is CollectionDescriptor)
                        {
                            try
                            {
                                // GetValue returns object[] for a collection descriptor; an empty
                                // list or a null first item leaves the collection unchanged.
                                var objects = (object[]) GetValue(ctx, descProperty.Value, map);
                                if(objects == null || objects.Length == 0 || objects[0] == null)
                                {
                                    continue;
                                }

                                // Find concrete Add method (we can't use interfaces or base types)
                                var argType = objects[0].GetType();
                                // The Add overload is looked up by the first item's runtime type
                                // and used for every item; a failing lookup or call stops the rest
                                // of the collection without error.
                                var mAdd = res.GetType().GetMethod("Add", new[] { argType });

                                if(mAdd == null)
                                {
                                    continue;
                                }

                                foreach(var obj in objects)
                                {
                                    mAdd.Invoke(res, new[] { obj });
                                }
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }
                }
                else if(prop != null && !prop.IsReadOnly)
                {
                    // Read-only properties without Content visibility are left alone, and a setter
                    // that throws only loses that one property.
                    object value = GetValue(ctx, descProperty.Value, map);
                    try
                    {
                        prop.SetValue(result, value);
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Constants come back as-is, collections as object[], object descriptors through their own
        /// converter, and members as static method results, static properties or fields, or enum
        /// values; anything unresolved yields null.
        /// </summary>
        private static object GetValue(CodeDomDecodingContext ctx, BaseDescriptor descr, Dictionary<BaseDescriptor, object> map)
        {
            if(descr == null)
            {
                return null;
            }

            var manager = ctx.Manager;

            // The map makes each object descriptor decode at most once, so descriptors shared by
            // reference yield the same instance.
            if(map != null && map.TryGetValue(descr, out var o))
            {
                return o;
            }

            switch(descr)
            {
                case ObjectDescriptor obj:
                    {
                        // Without a map, object descriptors resolve to null.
                        if(map == null || map.TryGetValue(obj, out _))
                        {
                            return null;
                        }

                        var res = ConvertToObject(ctx, obj);
                        // Stored after decoding so later references to this descriptor hit the
                        // lookup above.
                        map.Add(obj, res);
                        return res;
                    }

                case ConstDescriptor cnst:
                    return cnst.Value;

                case CollectionDescriptor col:
                    return col.Values.Select(c => GetValue(ctx, c, map)).ToArray();

                case MemberDescriptor md:
                {
                    switch(md.MemberType)
                    {
                        case MemberTypes.Method:
                        {
                            if(string.IsNullOrEmpty(md.Owner))
                            {
                                break;
                            }

                            // Picks the first public static method on the owner type whose
                            // parameter count matches the argument count. For example, a FromArgb
                            // descriptor with four arguments selects a four-parameter overload;
                            // its arguments are resolved recursively.
                            var method = ctx.Manager.GetType(md.Owner).GetMember(md.Name, BindingFlags.Static | BindingFlags.Public).OfType<MethodInfo>()
                                .FirstOrDefault(m => m.GetParameters().Length == md.Arguments.Length);

                            if(method != null)
                            {
                                var passedParams = md.Arguments.Select(arg => GetValue(ctx, arg, map)).ToArray();
                                return method.Invoke(null, passedParams);
                            }
                        }
                            break;

                        case MemberTypes.Property:
                        {
                                var type = manager.GetType(md.Owner);
                                var name = md.Name;

                                if(type == null)
                                {
                                    break;
                                }

                                // Enum owners go to GetEnumValue; other owners are searched for a
                                // public static property or field, such as Color.Red or
                                // SystemColors.Control written by the colour converter.
                                if(type.IsEnum)
                                {
                                    return GetEnumValue(ctx, md);
                                }

                                var member = type.GetMember(name, BindingFlags.Static | BindingFlags.Public).FirstOrDefault(x => x is PropertyInfo || x is FieldInfo);

                                if(member is PropertyInfo prop)
                                {
                                    return prop.GetValue(null);
                                }

                                if(member is FieldInfo field)
                                {
                                    return field.GetValue(null);
                                }
                            }
                            break;
                    }
                }
                    break;
            }

            return null;
        }

        /// <summary>
        /// The converter is found through the descriptor's type name, and the context is forked
        /// with that type so the nested Decode creates it. An unknown converter throws.
        /// </summary>
        private static object ConvertToObject(CodeDomDecodingContext ctx, ObjectDescriptor descr)
        {
            var typeName = descr.TypeName;

            var manager = ctx.Manager;
            var type = manager.GetType(typeName);
            var converter = manager.GetConverter(type);

            if(converter == null)
            {
                throw new InvalidOperationException("Converter for " + typeName + " not found");
            }

            return converter.Decode(ctx.Fork(type), descr);
        }

        /// <summary>
        /// A manager that also describes types supplies the property list; otherwise the component
        /// model's TypeDescriptor does.
        /// </summary>
        private IReadOnlyList<PropertyDescriptor> GetComponentProperties(ICodeDomSerializationManager manager, object component)
        {
            return (IReadOnlyList<PropertyDescriptor>)(manager is ITypeDescriptionProvider tdp
                ? tdp.GetProperties(component)
                : TypeDescriptor.GetProperties(component).Cast<PropertyDescriptor>().ToArray());
        }

        /// <summary>
        /// The manager's cache returns the existing descriptor for an object seen before, so a
        /// shared object is written once.
        /// </summary>
        public virtual BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
        {
            var descr = ctx.Manager.GetDescriptor(obj);
            if(descr != null)
            {
                return descr;
            }

            var inheritance = ctx.Manager.InheritanceService;
            var type = obj.GetType();

            // Content visibility, handed down by the parent through the forked context, writes
            // into an existing object; components become fields; everything else is written
            // inline.
            descr = new ObjectDescriptor
            {
                TypeName = type.FullName,
                WritingMode = ctx.Visibility == DesignerSerializationVisibility.Content 
                    ? WritingModes.Content 
                    : obj is IComponent
                        ? WritingModes.Field 
                        : WritingModes.Inline,
                SupportInitialize = typeof(ISupportInitialize).IsAssignableFrom(type),
                Name = ctx.Manager.GetName(obj),
            };

            // Registered before properties are visited, so a property leading back to this object
            // finds this descriptor instead of recursing.
            ctx.Manager.AddDescriptor(obj, descr);
            
            var properties = GetComponentProperties(ctx.Manager, obj);
            foreach(PropertyDescriptor prop in properties)
            {
                var propVisibility = GetPropertySerializationVisibility(obj, prop);

                if(propVisibility == DesignerSerializationVisibility.Hidden)
                {
                    continue;
                }

                var designTimeOnly = IsPropertyDesignTimeOnly(prop);
                // Design-time-only properties always count as localized; others do only while the
                // manager state is localizable and the property carries Localizable(true).
                var localizable = designTimeOnly || ctx.Manager.State.Localizable && IsPropertyLocalized(prop);
                // Properties the type descriptor reports that aren't real CLR properties of the
                // type are skipped, unless they are design-time-only.
                if(!(designTimeOnly || type.GetProperty(prop.Name) != null))
                {
                    continue;
                }

                descr.Localized |= localizable;

                object value;
                try
                {
                    // A getter that throws drops just that property.
                    value = prop.GetValue(obj);
                }
                catch
                {
                    continue;
                }

                BaseDescriptor pdescr;
                switch(value)
                {
                    // These value types and null become constants; other value types, such as
                    // char, fall to the default case and their own converter.
                    case string _:
                    case int _:
                    case float _:
                    case double _:
                    case bool _:
                    case uint _:
                    case long _:
                    case short _:
                    case byte _:
                    case decimal _:
                    case null:
                        pdescr = new ConstDescriptor
                        {
                            Value = value
                        };

                        // The kind is Metadata for design-time-only, Resource for localized, else
                        // an ordinary property; the same rule applies to enums and nested values.
                        descr.AddProperty(new Property
                        {
                            Name = prop.Name,
                            Value = pdescr,
                            Type = designTimeOnly ? PropertyType.Metadata : localizable ? PropertyType.Resource : PropertyType.Property
                        });
                        break;

                    // An enum is written as a member of the property's declared type, named by
                    // ToString, so a flags value becomes e.g. "A, B", which GetEnumValue splits
                    // back.
                    case Enum en:
                        descr.AddProperty(new Property
                        {
                            Name = prop.Name,
                            Value = new MemberDescriptor
                            {
                                Name = value.ToString(),
                                Owner = prop.PropertyType.FullName
                            },
                            Type = designTimeOnly ? PropertyType.Metadata : localizable ? PropertyType.Resource : PropertyType.Property
                        });
                        break;

                    case ICollection col:
                    {
                        // Empty collections are not written, and neither are collections whose
                        // items are all filtered out.
                        if(col == null || col.Count == 0)
                        {
                            break;
                        }

                        CollectionDescriptor collDescr = EncodeCollection(ctx, col, inheritance);
                        if(!collDescr.Values.Any())
                        {
                            break;
                        }

                        descr.AddProperty(new Property
                        {
                            Name = prop.Name,
                            Value = collDescr
                        });
                    }
                        break;

                    default:
                    {
                        IComponent component = value as IComponent;

                        // Inherited components are left out; non-component values and components
                        // not inherited go to the converter for their runtime type.
                        if(component != null &&
                            inheritance.GetInheritanceAttribute(component).InheritanceLevel != InheritanceLevel.NotInherited)
                        {
                            // do not encode inherited properties
                        }
                        else
                        {
                            // The property's visibility travels in the forked context, so a
                            // Content property's value is encoded in Content mode.
                            pdescr = Convert(ctx, value, propVisibility);
                            descr.AddProperty(new Property
                            {
                                Name = prop.Name,
                                Value = pdescr,
                                Type = designTimeOnly ? PropertyType.Metadata : localizable ? PropertyType.Resource : PropertyType.Property
                            });
                        }
                    }
                        break;
                }
            }

            // handle events
            var events = obj.GetType().GetEvents();
            // An event gets an entry only when the context reports a handler method name for it.
            foreach(var eventInfo in events)
            {
                string methodName = ctx.GetEventHandlerName(obj, eventInfo);
                if (string.IsNullOrEmpty(methodName))
                {
                    continue;
                }

                ObjectDescriptor eventDescritpor = new ObjectDescriptor
                {
                    TypeName = eventInfo.EventHandlerType?.FullName.Replace('+', '.'),
                    WritingMode = WritingModes.Inline,
                    // assume that event originates from this component (hence Owner = "this")
                    ConstructorArguments = new BaseDescriptor[]
                    {
                        new MemberDescriptor()
                        {
                            Owner = "this",
                            Name = methodName
                        },
                    }
                };

                descr.AddProperty(new Property
                {
                    Name = eventInfo.Name,
                    Value = eventDescritpor,
                    Type = PropertyType.Event
                });
            }

            return descr;
        }

        /// <summary>
        /// Component items are kept only when not inherited and named by the manager; other items
        /// are always kept, and each is encoded by its own converter as Visible.
        /// </summary>
        private CollectionDescriptor EncodeCollection(CodeDomEncodingContext ctx, ICollection collection, IInheritanceService inheritance)
        {
            IEnumerable<BaseDescriptor> col = collection.Cast<object>()
                .Where(x => !(x is IComponent comp) || (inheritance.GetInheritanceAttribute(comp).InheritanceLevel == InheritanceLevel.NotInherited && ctx.Manager.GetName(comp) != null))
                .Select(element => Convert(ctx, element, DesignerSerializationVisibility.Visible));

            var addRangeMethod = FindAddRangeMethod(collection);
            var methodParams = addRangeMethod?.GetParameters();
            if(methodParams == null || methodParams.Length != 1)
            {
                addRangeMethod = null;
            }

            // AddRange mode is used when the collection has a one-parameter AddRange. ItemType is
            // its element type, e.g. Foo for AddRange(Foo[]) or AddRange(IEnumerable<Foo>);
            // otherwise Add mode is used with no ItemType.
            return new CollectionDescriptor(col)
            {
                WritingMode = addRangeMethod != null ? CollectionWritingModes.AddRange : CollectionWritingModes.Add,
                ItemType = addRangeMethod == null ? null : (methodParams[0].ParameterType.GetElementType() ?? methodParams[0].ParameterType.GetGenericArguments().FirstOrDefault())?.FullName
            };
        }

        /// <summary>
        /// True only for an explicit Localizable(true); the same pattern below checks
        /// DesignOnly(true).
        /// </summary>
        private bool IsPropertyLocalized(PropertyDescriptor prop)
        {
            var attr = prop.Attributes.OfType<LocalizableAttribute>().FirstOrDefault();
            return attr != null && attr.IsLocalizable;
        }

        private bool IsPropertyDesignTimeOnly(PropertyDescriptor prop)
        {
            var attr = prop.Attributes.OfType<DesignOnlyAttribute>().FirstOrDefault();
            return attr != null && attr.IsDesignOnly;
        }

        /// <summary>
        /// Derived converters add a fallback for when this returns null.
        /// </summary>
        public virtual string EncodeComponentName(object owner)
        {
            return TypeDescriptor.GetComponentName(owner);
        }

        /// <summary>
        /// Returns the first public, non-generic AddRange that takes one array or IEnumerable
        /// parameter, or null.
        /// </summary>
        private static MethodInfo FindAddRangeMethod(ICollection collection)
        {
            var mAddRanges = collection.GetType().GetMethods().Where(m => m.Name == "AddRange" && m.IsPublic && m.IsGenericMethod == false);
            foreach(var m in mAddRanges)
            {
                var paramz = m.GetParameters();
                if(paramz.Length != 1)
                {
                    continue;
                }

                var paramType = paramz[0].ParameterType;
                if(paramType.IsArray || typeof(IEnumerable).IsAssignableFrom(paramType))
                {
                    return m;
                }
            }

            return null;
        }

        /// <summary>
        /// Dispatches on the runtime type and throws when the manager has no converter for it.
        /// </summary>
        protected BaseDescriptor Convert(CodeDomEncodingContext ctx, object obj, DesignerSerializationVisibility propertyVisibility)
        {
            var converter = ctx.Manager.GetConverter(obj.GetType());
            if(converter == null)
            {
                throw new InvalidOperationException("Converter not found for type " + obj.GetType().FullName);
            }

            return converter.Encode(ctx.Fork(propertyVisibility), obj);
        }

        /// <summary>
        /// An explicit DesignerSerializationVisibility attribute wins. Otherwise read-only means
        /// Hidden and writable means Visible, with Browsable(false) hiding only enum, primitive and
        /// string properties other than Name. A non-hidden property equal to its DefaultValue
        /// becomes Hidden, e.g. an int with DefaultValue(0) holding 0. Any exception, including
        /// from the getter, gives Hidden.
        /// </summary>
        protected virtual DesignerSerializationVisibility GetPropertySerializationVisibility(object obj, PropertyDescriptor prop)
        {
            try
            {
                if(prop == null)
                {
                    return DesignerSerializationVisibility.Hidden;
                }

                var attr = prop.Attributes.OfType<DesignerSerializationVisibilityAttribute>().FirstOrDefault();

                DesignerSerializationVisibility value;
                if(attr != null)
                {
                    value = attr.Visibility;
                }
                else
                {
                    value = prop.IsReadOnly ? DesignerSerializationVisibility.Hidden : DesignerSerializationVisibility.Visible;

                    var browsableAttr = prop.Attributes.OfType<BrowsableAttribute>().FirstOrDefault();
                    if(browsableAttr != null)
                    {
                        if(prop.PropertyType.IsEnum || prop.PropertyType.IsPrimitive || (prop.PropertyType == typeof(string) && prop.Name != "Name"))
                        {
                            if(!browsableAttr.Browsable)
                            {
                                value = DesignerSerializationVisibility.Hidden;
                            }
                        }
                    }
                }

                if(value != DesignerSerializationVisibility.Hidden)
                {
                    // check default value attribute
                    if(GetDefaultValue(prop, out var defValue))
                    {
                        var value1 = prop.GetValue(obj);
                        object value2;
                        try
                        {
                            // A default stored in another type, such as a string for a Color, is
                            // converted first; if that fails, the raw default is compared.
                            value2 = ChangeType(defValue, prop);
                        }
                        catch
                        {
                            value2 = defValue;
                        }

                        if(Equals(value1, value2))
                        {
                            value = DesignerSerializationVisibility.Hidden;
                        }
                    }
                }

                return value;
            }
            catch
            {
                return DesignerSerializationVisibility.Hidden;
            }
        }

        /// <summary>
        /// Uses the property's TypeConverter with the invariant culture when it accepts the
        /// default's type. Otherwise Convert.ChangeType is used; an exception from it makes the
        /// caller compare against the unconverted default.
        /// </summary>
        private static object ChangeType(object defaultValue, PropertyDescriptor prop)
        {
            if(defaultValue != null)
            {
                var converter = prop.Converter;
                if(converter != null && converter.CanConvertFrom(defaultValue.GetType()))
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    return converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, defaultValue);
                }
            }

            return System.Convert.ChangeType(defaultValue, prop.PropertyType);
        }

        /// <summary>
        /// Overridable; the base reads the first DefaultValueAttribute, whose value may itself be
        /// null.
        /// </summary>
        protected virtual bool GetDefaultValue(PropertyDescriptor prop, out object result)
        {
            var dvattr = prop.Attributes.OfType<DefaultValueAttribute>().FirstOrDefault();
            if(dvattr != null)
            {
                result = dvattr.Value;
                return true;
            }

            result = null;
            return false;
        }
    }
}
