using System;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// The Serialize dispatch of JsonSerializer2: the scalar overloads the generated writers call by
    /// member type, and the object entry that picks the writer by the value's runtime type.
    /// </summary>
    internal partial class JsonSerializer2
    {
        /// <summary>
        /// Writes any value as JSON: null as null, a scalar (int, bool, string, DateTime, Guid, an enum
        /// as its int value) through its overload, a sequence as an array and any other object as its
        /// public properties and fields. The writer for each runtime type is built once and kept.
        /// </summary>
        public void Serialize(TextWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write("null");
                return;
            }
            Type type = value.GetType();
            if (!_objectSerializers.TryGetValue(type, out var serializer))
            {
                _objectSerializers.Add(type, serializer = CreateObjectSerializer(type));
            }
            serializer(writer, value);
        }

        public static void Serialize(TextWriter writer, string value) => Write(writer, value);

        public static void Serialize(TextWriter writer, int value) => Write(writer, value);

        public static void Serialize(TextWriter writer, bool value) => Write(writer, value);

        public static void Serialize(TextWriter writer, Guid value) => Write(writer, value);

        /// <summary>
        /// A date is written as a string in the round-trip ("o") format.
        /// </summary>
        public static void Serialize(TextWriter writer, DateTime value) => Write(writer, value.ToString("o", CultureInfo.InvariantCulture));

        /// <summary>
        /// A member whose type is no scalar: its value goes through the object entry, a null one is
        /// written as [] like a null item of a sequence.
        /// </summary>
        private void WriteArray(TextWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write("[]");
                return;
            }
            Serialize(writer, value);
        }

        private Action<TextWriter, object> CreateObjectSerializer(Type type)
        {
            ParameterExpression writerParam = Expression.Parameter(typeof(TextWriter), "writer"),
                objParam = Expression.Parameter(typeof(object), "obj");
            Expression value = Expression.Convert(objParam, type);
            Expression body;
            if (IsObject(type))
            {
                object typed = typeof(JsonSerializer2).GetMethod(nameof(GetTypeSerializer), BindingFlags.Instance | BindingFlags.NonPublic)
                    .MakeGenericMethod(type).Invoke(this, null);
                body = Expression.Invoke(Expression.Constant(typed, typeof(Action<,>).MakeGenericType(typeof(TextWriter), type)), writerParam, value);
            }
            else
            {
                if (type.IsEnum)
                {
                    value = Expression.Convert(value, typeof(int));
                }
                body = Expression.Call(typeof(JsonSerializer2), nameof(Serialize), Empty, writerParam, value);
            }
            return Expression.Lambda<Action<TextWriter, object>>(body, writerParam, objParam).Compile();
        }
    }
}
