/*
 * Fluent builder for object coders. Each Prop call pairs a property name with a typed getter and
 * setter and with the coder for that property's type. These are stored as a descriptor whose
 * delegates convert to and from Value2. End returns a Coder2 bound to this builder's Encode and
 * Decode. That coder reads the descriptor list live, so Prop calls made after End also change what
 * it encodes and decodes.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal class ObjectCoderBuilder<T0> where T0 : new()
    {
        private readonly System.Collections.Generic.List<PropertyDescriptor2<T0>> descriptors = new System.Collections.Generic.List<PropertyDescriptor2<T0>>();
        /// <summary>
        /// Uses the given name, while the getter and setter both come from the same member
        /// expression.
        /// </summary>
        public ObjectCoderBuilder<T0> Prop<TProperty>(string name, System.Linq.Expressions.Expression<System.Func<T0, TProperty>> getter, Coder2<TProperty> coder)
        {
            var getterFn = getter.Compile();
            var setterFn = PropertyExpressionExtensions.ConvertToSetter(getter);
            return Prop(name, coder, getterFn, setterFn);
        }
        /// <summary>
        /// Takes the property name from the member expression itself.
        /// </summary>
        public ObjectCoderBuilder<T0> Prop<TProperty>(System.Linq.Expressions.Expression<System.Func<T0, TProperty>> getter, Coder2<TProperty> coder)
        {
            var name = PropertyExpressionExtensions.GetPropertyName(getter);
            var getterFn = getter.Compile();
            var setterFn = PropertyExpressionExtensions.ConvertToSetter(getter);
            return Prop(name, coder, getterFn, setterFn);
        }
        /// <summary>
        /// Any accessor pair can be registered here, including a computed getter or a setter that
        /// ignores its input. The call returns this so that registrations can be chained.
        /// </summary>
        public ObjectCoderBuilder<T0> Prop<TProperty>(string name, Coder2<TProperty> coder, System.Func<T0, TProperty> getterFn, System.Action<T0, TProperty> setterFn)
        {
            System.Func<T0, Value2> getter = owner => coder.Encode(getterFn(owner));
            System.Action<T0, Value2> setter = (owner, value) => setterFn(owner, coder.Decode(value));
            descriptors.Add(new PropertyDescriptor2<T0>(name, getter, setter));
            return this;
        }
        public Coder2<T0> End()
        {
            return new Coder2<T0>(Encode, Decode);
        }
        /// <summary>
        /// Builds a new T0 and calls every descriptor's setter in registration order. Each setter
        /// receives the first bag item with a matching name, or Undefined when there is no match or
        /// Properties is null. The property's coder therefore decides what a missing value becomes.
        /// Bag items with unknown names are ignored, and when names repeat the first one wins.
        /// </summary>
        private T0 ReadObject(PropertyBag2 value)
        {
            var result = new T0();
            foreach (var descriptor in descriptors)
            {
                var e = (Value2)ValueFactory.Undefined;
                if (value.Properties != null)
                {
                    foreach (var item in value.Properties)
                    {
                        if (item.Name == descriptor.Name)
                        {
                            e = item.Value;
                            break;
                        }
                    }
                }
                descriptor.Set.Invoke(result, e);
            }
            return result;
        }
        private Value2 Encode(T0 value)
        {
            // One item is written for each descriptor, in registration order, even when its coder
            // returns Undefined for a default value.
            var properties = descriptors.Select(descriptor => new PropertyItem(descriptor.Name, descriptor.Get(value))).ToList().AsReadOnly();
            return new PropertyBag2(properties);
        }
        private T0 Decode(Value2 value)
        {
            if (value is PropertyBag2 bag)
                return ReadObject(bag);
            // Any Value2 other than a PropertyBag2 is rejected with ArgumentException.
            throw new System.ArgumentException("Object was expected.");
        }

        private record PropertyDescriptor2<T1> where T1 : new()
        {
            public PropertyDescriptor2(string name, System.Func<T1, Value2> get, System.Action<T1, Value2> set)
            {
                Name = name;
                Get = get;
                Set = set;
            }

            public string Name { get; }
            public System.Func<T1, Value2> Get { get; }
            public System.Action<T1, Value2> Set { get; }

            public void Deconstruct(out string name, out System.Func<T1, Value2> get, out System.Action<T1, Value2> set)
            {
                name = Name;
                get = Get;
                set = Set;
            }

            /// <summary>
            /// The text begins with "PropertyDescriptor" and not with the generic type name.
            /// </summary>
            public override string ToString()
            {
                var builder = new System.Text.StringBuilder();
                builder.Append("PropertyDescriptor { ");
                if (PrintMembers(builder))
                    builder.Append(' ');
                builder.Append('}');
                return builder.ToString();
            }
        }
    }
}
