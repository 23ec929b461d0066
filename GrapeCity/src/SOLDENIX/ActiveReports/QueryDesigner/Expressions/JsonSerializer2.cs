/*
 * Builds, caches and runs compiled expression-tree delegates that write an object of a given type
 * as JSON text to a TextWriter. GetTypeSerializer looks in _serializers and calls CreateSerializer
 * on the first request for a type. For a type implementing IEnumerable<T>, the generated code
 * calls WriteArray. For any other type it writes "{", then each public instance property and field
 * without JsonIgnoreAttribute, sorted by name, as "name":value separated by commas, and then "}".
 * The static Write overloads turn strings, Guids, ints and bools into JSON literals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// Serializer that builds compiled expressions to write objects as JSON.
    /// </summary>
    /// <remarks>
    /// Not supports dictionaries.
    /// </remarks>
    internal partial class JsonSerializer2
    {
        /// <summary>
        /// This holds all the generated methods that serialize objects of a particular type
        /// </summary>
        private readonly IDictionary<Type, Delegate> _serializers = new Dictionary<Type, Delegate>();
        private readonly IDictionary<Type, Action<TextWriter, object>> _objectSerializers = new Dictionary<Type, Action<TextWriter, object>>();
        /// <summary>
        /// Passed as the empty type-argument list when the generated code calls Serialize and
        /// WriteArray by name.
        /// </summary>
        private static Type[] Empty = new Type[0];

        /// <summary>
        /// Looked up once so generated code can emit fixed literals such as "{" and "," through
        /// ExprCallWrite.
        /// </summary>
        private static readonly MethodInfo WriteString = typeof(TextWriter).GetMethod("Write", new Type[] { typeof(string) });

        /// <summary>
        /// Gets a method that optimally serializes an object
        /// </summary>
        private Action<TextWriter, TObject> GetTypeSerializer<TObject>()
        {
            // Each delegate is built once per type and then reused from the cache.
            Type type = typeof(TObject);
            if (!_serializers.TryGetValue(type, out var found))
            {
                _serializers.Add(type, found = CreateSerializer<TObject>());
            }

            // The cast holds because the entry for typeof(TObject) is only ever created by
            // CreateSerializer<TObject>.
            return (Action<TextWriter, TObject>)found;
        }

        private static void Write(TextWriter writer, string value)
        {
            // A null string becomes the bare literal null; any other string is escaped and quoted,
            // so a"b is written as "a\"b".
            switch (value)
            {
                case null:
                    writer.Write("null");
                    break;
                default:
                    writer.Write('"');
                    writer.Write(EscapeStringForJson(value));
                    writer.Write('"');
                    break;
            }
        }

        private static string EscapeStringForJson(string s)
        {
            // An empty input returns "", so Write still emits a pair of quotes.
            if (string.IsNullOrEmpty(s))
                return "";

            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; ++i)
            {
                char x = s[i];
                switch (x)
                {
                    case '"':
                    case '\\':
                        b.Append('\\'); b.Append(x);
                        break;
                    // Forward slashes get the optional JSON escape \/.
                    case '/':
                        b.Append(@"\/");
                        break;
                    case '\b':
                        b.Append(@"\b");
                        break;
                    case '\t':
                        b.Append(@"\t");
                        break;
                    case '\n':
                        b.Append(@"\n");
                        break;
                    case '\f':
                        b.Append(@"\f");
                        break;
                    case '\r':
                        b.Append(@"\r");
                        break;
                    default:
                        if (x < ' ')
                        {
                            // Control characters are written as a four-digit \u escape sequence
                            string t = "0000" + string.Format("{0:x}", (int)x);
                            b.Append(@"\u" + t.Substring(t.Length - 4));
                        }
                        else
                        {
                            b.Append(x);
                        }
                        break;
                }
            }
            return b.ToString();
        }

        private static void Write(TextWriter writer, Guid value)
        {
            writer.Write('"');
            // Guid.ToString() gives the hyphenated 32-digit form, written inside quotes.
            writer.Write(value.ToString());
            writer.Write('"');
        }

        private static void Write(TextWriter writer, int value) => writer.Write(value);

        /// <summary>
        /// bool.ToString() would give "True", so the lowercase JSON literals are written instead.
        /// </summary>
        private static void Write(TextWriter writer, bool value) => writer.Write(value ? "true" : "false");

        /// <summary>
        /// Optimized array serializer never uses reflection.
        /// </summary>
        private void WriteArray<T>(TextWriter writer, IEnumerable<T> arr)
        {
            writer.Write('[');
            var first = true;
            // The first flag puts a comma before every item except the first.
            foreach (var item in arr)
            {
                if (first)
                    first = false;
                else
                    writer.Write(',');
                // A null item is written as an empty array [], not as null.
                switch (item?.GetType())
                {
                    case null:
                        writer.Write("[]");
                        break;
                    default:
                        Serialize(writer, item);
                        break;
                }
            }
            writer.Write(']');
        }

        /// <summary>
        /// Creates a method that optimally serializes an object
        /// </summary>
        private Action<TextWriter, TObject> CreateSerializer<TObject>()
        {
            ParameterExpression writerParam = Expression.Parameter(typeof(TextWriter), "globalWriter"),
                objParam = Expression.Parameter(typeof(TObject), "obj");

            Type type = typeof(TObject);

            // If enumerable, return the specialized array serializer
            Type enumerable = type.GetInterfaces().FirstOrDefault((t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            // String implements IEnumerable<char>, so a string TObject also takes this array path.
            // Only the first matching IEnumerable<> interface is used.
            if (enumerable != null)
            {
                Type itemType = enumerable.GetGenericArguments()[0];
                return Expression.Lambda<Action<TextWriter, TObject>>(Expression.Call(Expression.Constant(this), nameof(WriteArray), new[] { itemType }, writerParam, objParam), writerParam, objParam).Compile();
            }

            // Reset to true at the start of each call, so the first member written has no leading
            // comma.
            var isFirst = Expression.Variable(typeof(bool), "first");

            BindingFlags publicInstance = BindingFlags.Instance | BindingFlags.Public;

            // For members Name and Id, the sequence writes {"Id":…,"Name":…}, because properties
            // and fields are merged and then sorted by name.
            IEnumerable<Expression> exprs = new Expression[] { }
                .Concat(new Expression[] { ExprCallWrite(writerParam, "{"), Expression.Assign(isFirst, Expression.Constant(true)) })
                .Concat(type.GetProperties(publicInstance).OfType<MemberInfo>()
                        .Concat(
                           type.GetFields(publicInstance))
                               .Where(x => x.GetCustomAttribute<JsonIgnoreAttribute>() == null)
                                 .OrderBy(x => x.Name)
                                 .SelectMany(member =>
                                 {
                                     // Each member adds two expressions: the comma guard, then a
                                     // block that writes the quoted name with a colon, followed by
                                     // the value.
                                     return new Expression[] {
                    Expression.IfThenElse(isFirst, Expression.Assign(isFirst, Expression.Constant(false)), ExprCallWrite(writerParam, ",")),
                    Expression.Block(ExprCallWrite(writerParam, $"\"{member.Name}\":"), ExprWriteProperty(member, writerParam, objParam))
                };
                                 })

                )
                .Concat(new Expression[] { ExprCallWrite(writerParam, "}") });

            Expression[] arr = exprs.ToArray();

            // The block declares isFirst as its own variable, so every invocation of the compiled
            // delegate starts with a fresh flag.
            return Expression.Lambda<Action<TextWriter, TObject>>(Expression.Block(new[] { isFirst }, arr), writerParam, objParam).Compile();
        }

        /// <summary>
        /// Builds the call that writes one member's value, reading it from objParam as either a
        /// property or a field.
        /// </summary>
        private MethodCallExpression ExprWriteProperty(MemberInfo member, Expression writer, Expression objParam)
        {
            Expression memberAcc;
            if (member is PropertyInfo info)
            {
                memberAcc = Expression.Property(objParam, info);
            }
            else if (member is FieldInfo field)
            {
                memberAcc = Expression.Field(objParam, field);
            }
            else
            {
                // CreateSerializer passes only properties and fields, so other member kinds end
                // here.
                throw new InvalidOperationException();
            }

            // Enum values are converted to int, so an enum member takes the same path as an int
            // member.
            if (memberAcc.Type.IsEnum)
                memberAcc = Expression.Convert(memberAcc, typeof(int));

            // Types listed in IsObject go to a Serialize overload. All other member types go to
            // WriteArray as object.
            if (!IsObject(memberAcc.Type))
            {
                // The static Serialize call is bound by the member's static type, with writer and
                // the typed value as arguments.
                return Expression.Call(typeof(JsonSerializer2), nameof(Serialize), Empty, writer, memberAcc);
            }

            // For the remaining types, the value is boxed to object before being passed to
            // WriteArray on this instance.
            return Expression.Call(Expression.Constant(this), nameof(WriteArray), Empty, writer, Expression.Convert(memberAcc, typeof(object)));
        }

        /// <summary>
        /// Emits a call to TextWriter.Write(string) with a fixed string constant.
        /// </summary>
        private static Expression ExprCallWrite(Expression writer, string data) => Expression.Call(writer, WriteString, Expression.Constant(data));

        /// <summary>
        /// Returns true for every type except int, bool, string, DateTime, Guid and enums.
        /// </summary>
        private static bool IsObject(Type type) => type != typeof(int) &&
            type != typeof(bool) &&
            type != typeof(string) &&
            type != typeof(DateTime) &&
            type != typeof(Guid) &&
            !type.IsEnum;
    }
}
