/*
 * Builds two-way coders between C# objects and the JsonValue tree from property registrations. A
 * builder collects, per JSON key, an encoder that reads a value off the object and a setter that
 * decodes JSON and writes it back. End turns that table into a Coder: encoding emits one key per
 * registration, and decoding creates an instance and then runs every setter. The concrete builders
 * differ only in how the instance is created: new TObj(), a caller-supplied factory, or, for
 * abstract types, a subtype coder chosen by a discriminator property. Subclass builders register
 * themselves into their abstract parent through EndSubclass, and because the coders read the
 * builder's dictionaries when called, registrations made after End still take effect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using JSON_Value = GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization.JsonValue;

#pragma warning disable

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{

    internal static class JsonCoders
    {
        /// <summary>
        /// Decoded instances come from the parameterless constructor, so JSON values reach the
        /// object only through the registered setters.
        /// </summary>
        public static CoderBuilder<TObj> Class<TObj>()
            where TObj : new()
            => new CoderBuilder<TObj>();

        /// <summary>
        /// The factory receives the whole JSON object before any setter runs, so it can build the
        /// instance from values that must be known at construction.
        /// </summary>
        public static CoderFactoryBuilder<TObj> Class<TObj>(Func<JsonValue, TObj> factory)
            => new CoderFactoryBuilder<TObj>(factory);

        /// <summary>
        /// typePropertyName is the JSON key that holds the subtype name; encoding writes it and
        /// decoding uses it to choose the subtype coder.
        /// </summary>
        public static AbstractCoderBuilder<TObj> Abstract<TObj>(string typePropertyName)
            => new AbstractCoderBuilder<TObj>(typePropertyName);

        /// <summary>
        /// Decodes a JSON value and stores the result on owner; End's decode loop calls it with
        /// JsonMissing when the key is absent.
        /// </summary>
        public delegate void Setter<TObj>(TObj owner, JsonValue value);

        /// <summary>
        /// One registered JSON key: Encoder reads the value from the object and encodes it, and
        /// Setter decodes it and assigns it.
        /// </summary>
        internal class PropertyEntry<T>
        {
            public Encoder<T> Encoder;
            public Setter<T> Setter;
        }

        public abstract class CoderBuilderBase<TObj>
        {
            /// <summary>
            /// Keyed by JSON property name; Dictionary.Add makes a second registration under the
            /// same name throw.
            /// </summary>
            protected readonly Dictionary<string, PropertyEntry<TObj>> _props = new Dictionary<string, PropertyEntry<TObj>>();

            public CoderBuilderBase<TObj> Prop<TProp>(
                string name,
                Expression<Func<TObj, TProp>> getter,
                Coder<TProp> coder)
            {
                // Compilation, setter conversion and registration all sit inside the try, so a bad
                // expression or a duplicate name surfaces as an exception that names the property
                // and keeps the cause as its inner exception.
                try
                {
                    var getterCompiled = getter.Compile();
                    // ConvertToSetter derives the write side from the same expression, so one
                    // lambda such as x => x.Width supplies both directions.
                    var setterCompiled = ReflectionExtensions.ConvertToSetter(getter);
                    return Prop(
                        name,
                        getProp: getterCompiled,
                        setProp: setterCompiled,
                        coder: coder);
                }
                catch (Exception e)
                {
                    throw new Exception("Wrong property definition: " + name, e);
                }
            }

            public CoderBuilderBase<TObj> Prop<TProp>(string name,
                Func<TObj, TProp> getProp,
                Action<TObj, TProp> setProp,
                Coder<TProp> coder)
            {
                // Decoding happens inside the setter, so decode errors are raised during End's
                // decode loop and are wrapped there with this property's key.
                void Setter(TObj obj, JsonValue val) => setProp(obj, coder.Decode(val));
                // Encoders.Combine chains the property read with the value coder's Encode, giving
                // an encoder that works on the whole object.
                var getter = Encoders.Combine(getProp, coder.Encode);
                var setter = new Setter<TObj>(Setter);
                return Prop(name, getter, setter);
            }

            public CoderBuilderBase<TObj> Prop(
                string name,
                Encoder<TObj> getter,
                Setter<TObj> setter)
            {
                _props.Add(name, new PropertyEntry<TObj> { Encoder = getter, Setter = setter });
                return this;
            }

            [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
            public virtual Coder<TObj> End()
            {
                // The lambdas enumerate _props when they are called, not when End runs, so the
                // coder sees every registration, including later ones.
                return Coders.Create<TObj>(
                    (TObj x) => JSON_Value.Object(
                        _props.Select(prop =>
                                new Tuple<string, JsonValue>(prop.Key, prop.Value.Encoder(x)))
                                .ToArray()),

                    val =>
                    {
                        // Decoding input that is not a JSON object fails on this cast.
                        var jObj = (JsonObject)val;
                        // The instance exists before any property is set; the abstract builder
                        // uses this step to decode the subtype properties first.
                        var item = CreateItem(jObj);
                        foreach (var p in _props)
                        {
                            // Absent keys are passed as JsonMissing so that each setter and coder
                            // decides what missing means; JSON keys with no registration are
                            // ignored.
                            var propValue = jObj.Props.TryGetValue(p.Key, out var x)
                                ? x
                                : JSON_Value.Nothing;
                            try
                            {
                                p.Value.Setter(item, propValue);
                            }
                            catch (Exception e)
                            {
                                // Wraps the failure with the key name so that a nested decode
                                // error points at the offending property.
                                throw CodecException.CantSetProperty(p.Key, e);
                            }
                        }

                        return item;
                    });
            }

            protected abstract TObj CreateItem(JsonObject jObj);

            public CoderBuilderBase<TObj> Prop<TProp>(Expression<Func<TObj, TProp>> getter, Coder<TProp> coder)
            {
                // The JSON key is the property name taken from the expression; for example, x =>
                // x.Name registers under "Name".
                Prop(ReflectionExtensions.GetPropertyName(getter), getter, coder);
                return this;
            }
        }

        public class CoderBuilder<TObj> : CoderBuilderBase<TObj>
            where TObj : new()
        {
            /// <summary>
            /// Groups several properties of the same object under one nested JSON key. The
            /// sub-builder's getters and setters still act on the outer TObj, so no separate child
            /// object is created.
            /// </summary>
            public CoderBuilder<TObj> Sub(string name, Action<CoderBuilder<TObj>> props)
            {
                var subBuilder = new CoderBuilder<TObj>();
                props(subBuilder);

                return (CoderBuilder<TObj>) Prop(
                    name,
                    new Encoder<TObj>(x =>
                    {
                        var subJson = JSON_Value.Object(
                            subBuilder._props.Select(prop =>
                                    new Tuple<string, JsonValue>(prop.Key, prop.Value.Encoder(x)))
                                .ToArray());
                        // If every sub-property encodes to JsonMissing, the key gets JsonMissing
                        // instead of an object. For example, sub-properties A and B that are both
                        // missing give Nothing, while A set gives an object with A and a missing
                        // B.
                        return subJson.Props.Values.Any(p => !(p is JsonMissing))
                            ? subJson
                            : JSON_Value.Nothing;
                        // NOTE that if object has all props undefined, we will not decode sub object for this prop.
                    }),
                    new Setter<TObj>((obj, j) =>
                    {
                        // Pairs with the encoder: a JsonMissing group sets nothing, which leaves
                        // the values from the constructor.
                        if (j is JsonMissing)
                        {
                            return;
                        }

                        var jObj = (JsonObject) j;

                        foreach (var p in subBuilder._props)
                        {
                            // Same missing-key handling as End's decode loop, applied to the
                            // sub-builder's registrations.
                            var propValue = jObj.Props.TryGetValue(p.Key, out var x) ? x : JSON_Value.Nothing;

                            try
                            {
                                p.Value.Setter(obj, propValue);
                            }
                            catch (Exception e)
                            {
                                throw CodecException.CantSetProperty(p.Key, e);
                            }
                        }
                    }));
            }

            /// <summary>
            /// This overload and the next repeat the base registrations only to return the derived
            /// builder type, so chained calls keep access to Sub.
            /// </summary>
            public CoderBuilder<TObj> Prop<TProp>(string name, Expression<Func<TObj, TProp>> getter,
                Coder<TProp> coder)
            {
                base.Prop(name, getter, coder);
                return this;
            }

            public new CoderBuilder<TObj> Prop<TProp>(Expression<Func<TObj, TProp>> getter, Coder<TProp> coder)
            {
                base.Prop(getter, coder);
                return this;
            }

            /// <summary>
            /// The JSON object is ignored; values arrive afterwards through the setters.
            /// </summary>
            protected override TObj CreateItem(JsonObject b) => new TObj();
        }

        public class CoderFactoryBuilder<TObj> : CoderBuilderBase<TObj>
        {
            private readonly Func<JsonValue, TObj> _factory;

            public CoderFactoryBuilder(Func<JsonValue, TObj> factory)
            {
                _factory = factory;
            }

            protected override TObj CreateItem(JsonObject b) => _factory(b);
        }

        public class AbstractCoderBuilder<TObj> : CoderBuilderBase<TObj>
        {
            private readonly string _typePropertyName;
            /// <summary>
            /// Maps each subtype name to that subtype's coder, already cast to TObj; used for
            /// decoding.
            /// </summary>
            private readonly Dictionary<string, Coder<TObj>> _specificTypeCoders;
            /// <summary>
            /// Maps each exact runtime type to its subtype name; used for encoding, so a type
            /// derived from a registered subtype is rejected unless it is registered itself.
            /// </summary>
            private readonly Dictionary<Type, string> _typeCoderNames;

            public AbstractCoderBuilder(string typePropertyName)
            {
                _typePropertyName = typePropertyName;
                _specificTypeCoders = new Dictionary<string, Coder<TObj>>();
                _typeCoderNames = new Dictionary<Type, string>();
            }

            protected override TObj CreateItem(JsonObject jObj)
            {
                // The indexer yields JsonMissing for an absent discriminator, and that value is
                // what Coders.String.Decode receives.
                var typeName = Coders.String.Decode(jObj[_typePropertyName]);
                if (!_specificTypeCoders.TryGetValue(typeName, out var typeCoder))
                    throw CodecException.UnknownSubtype(typeName);

                // The subtype coder creates the instance and sets the subtype properties from the
                // same JSON object; End's loop then sets the base properties on it.
                return typeCoder.Decode(jObj);
            }

            [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
            public override Coder<TObj> End()
            {
                // Decoding is left to the base coder, whose CreateItem dispatches on the
                // discriminator.
                var baseCoder = base.End();
                return new Coder<TObj>(
                    val =>
                    {
                        var concreteBuilderType = val.GetType();
                        if (!_typeCoderNames.TryGetValue(val.GetType(), out var concreteBuilderName))
                            throw new CodecException($"Unsupported type: {concreteBuilderType.Name}");

                        if (!_specificTypeCoders.TryGetValue(concreteBuilderName, out var specificCoder))
                            throw new CodecException($"Unsupported type: {concreteBuilderName}");

                        // Encoding merges two objects. For example, base keys {Name} plus subtype
                        // "Line" keys {Width} give {Name, Width}, and the discriminator is then
                        // set to "Line".
                        var baseObj = (JsonObject) baseCoder.Encode(val);
                        var concreteObj = (JsonObject) specificCoder.Encode(val);
                        foreach (var key in concreteObj.Props.Keys)
                        {
                            // Props.Add throws if a subtype registers a key that the base already
                            // has.
                            baseObj.Props.Add(key, concreteObj[key]);
                        }

                        // Uses indexer assignment, not Add, so it overwrites any key of the same
                        // name that the registrations produced.
                        baseObj.Props[_typePropertyName] = Coders.String.Encode(concreteBuilderName);

                        return baseObj;
                    },
                    val => baseCoder.Decode(val));
            }

            public new AbstractCoderBuilder<TObj> Prop<TProp>(string name, Expression<Func<TObj, TProp>> getter,
                Coder<TProp> coder)
            {
                base.Prop(name, getter, coder);
                return this;
            }

            public new AbstractCoderBuilder<TObj> Prop<TProp>(Expression<Func<TObj, TProp>> getter,
                Coder<TProp> coder)
            {
                base.Prop(getter, coder);
                return this;
            }

            public new AbstractCoderBuilder<TObj> Prop<TProp>(
                string name,
                Func<TObj, TProp> getProp,
                Action<TObj, TProp> setProp,
                Coder<TProp> coder)
            {
                base.Prop(name, getProp, setProp, coder);
                return this;
            }

            public SubClassCoderBuilder<TSubObj> SubClass<TSubObj>(string typeName)
                where TSubObj : TObj, new()
            {
                // The subtype is registered only when EndSubclass is called on the returned
                // builder.
                return new SubClassCoderBuilder<TSubObj>(this, typeName);
            }

            public void AddCoder<TSubType>(string name, Coder<TSubType> coder) where TSubType : TObj
            {
                // Both dictionaries use Add, so registering the same name or the same type twice
                // throws; Coders.Cast adapts the subtype coder to TObj.
                var baseCoder = Coders.Cast<TObj, TSubType>(coder);
                _typeCoderNames.Add(typeof(TSubType), name);
                _specificTypeCoders.Add(name, baseCoder);
            }

            public class SubClassCoderBuilder<TSubObj> : CoderBuilderBase<TSubObj>
                where TSubObj : TObj, new()
            {
                private readonly AbstractCoderBuilder<TObj> _parent;
                private readonly string _typeName;

                internal SubClassCoderBuilder(AbstractCoderBuilder<TObj> parent, string typeName)
                {
                    _parent = parent;
                    _typeName = typeName;
                }

                protected override TSubObj CreateItem(JsonObject jObj)
                {
                    // Returns a fresh subtype instance; the abstract decode then applies the base
                    // properties to it.
                    return new TSubObj();
                }

                /// <summary>
                /// Builds the subtype coder, registers it under its type name and returns the
                /// parent so that further SubClass calls can be chained.
                /// </summary>
                public AbstractCoderBuilder<TObj> EndSubclass()
                {
                    var coder = End();
                    _parent.AddCoder<TSubObj>(_typeName, coder);
                    return _parent;
                }

                public new SubClassCoderBuilder<TSubObj> Prop<TProp>(string name, Expression<Func<TSubObj, TProp>> getter,
                    Coder<TProp> coder)
                {
                    base.Prop(name, getter, coder);
                    return this;
                }

                public new SubClassCoderBuilder<TSubObj> Prop<TProp>(Expression<Func<TSubObj, TProp>> getter,
                    Coder<TProp> coder)
                {
                    base.Prop(getter, coder);
                    return this;
                }

                public new SubClassCoderBuilder<TSubObj> Prop<TProp>(
                    string name,
                    Func<TSubObj, TProp> getProp,
                    Action<TSubObj, TProp> setProp,
                    Coder<TProp> coder)
                {
                    base.Prop(name, getProp, setProp, coder);
                    return this;
                }
            }
        }
    }
}
