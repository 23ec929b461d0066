/*
 * Writes a StyleSheetRule as an inline constructor call whose arguments are constants: CSS text,
 * class name and, if present, the parent rule's class name. Decode reads those constants back in
 * the same order and picks the constructor by argument count, so Encode and Decode must keep the
 * same positions.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using System;
using MivoVia;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    internal class StyleSheetRuleCodeDomConverter : ICodeDomConverter
    {
        public static StyleSheetRuleCodeDomConverter Instance { get; } = new StyleSheetRuleCodeDomConverter();

        public BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
        {
            // A null object or any object that is not a StyleSheetRule throws
            // ArgumentNullException.
            var styleSheetRule = obj as StyleSheetRule ?? throw new ArgumentNullException(nameof(obj));

            // A parent rule adds a third argument, its ClassName, placed after CSSText and
            // ClassName; Decode relies on this order.
            var args = styleSheetRule.ParentStyleSheetRule != null ? new BaseDescriptor[]
            {
                new ConstDescriptor
                {
                    Value = styleSheetRule.CSSText
                },
                new ConstDescriptor
                {
                    Value = styleSheetRule.ClassName
                },
                new ConstDescriptor
                {
                    Value = styleSheetRule.ParentStyleSheetRule.ClassName
                }
            } : new BaseDescriptor[]
            {
                new ConstDescriptor
                {
                    Value = styleSheetRule.CSSText
                },
                new ConstDescriptor
                {
                    Value = styleSheetRule.ClassName
                }
            };

            // Inline mode writes the rule as a constructor expression, and the descriptor carries
            // no property assignments.
            var descriptor = new ObjectDescriptor
            {
                ConstructorArguments = args,
                WritingMode = WritingModes.Inline,
                TypeName = typeof(StyleSheetRule).FullName
            };
            return descriptor;
        }

        public object Decode(CodeDomDecodingContext ctx, ObjectDescriptor descriptor)
        {
            var args = DecodeArgs(descriptor.ConstructorArguments);
            // Two arguments build a rule without a parent and three build one with a parent class
            // name; the casts throw if a constant is not a string, while nulls pass.
            return args.Length switch
            {
                2 => new StyleSheetRule((string)args[0], (string)args[1]),
                3 => new StyleSheetRule((string)args[0], (string)args[1], (string)args[2]),
                _ => throw new InvalidOperationException("Invalid number of arguments for StyleSheetRule constructor.")
            };
        }

        private object[] DecodeArgs(BaseDescriptor[] arguments)
        {
            // An empty argument list gives an empty array, which Decode then rejects as an invalid
            // count.
            if (arguments.Length == 0)
            {
                return Array.Empty<object>();
            }

            var values = new object[arguments.Length];
            for (var i = 0; i < arguments.Length; i++)
            {
                // Each argument must be a constant; a nested object or reference descriptor
                // throws.
                if (arguments[i] is ConstDescriptor constant)
                {
                    values[i] = constant.Value;
                }
                else
                {
                    throw new InvalidOperationException("Invalid argument type in constructor.");
                }
            }

            return values;
        }

        /// <summary>
        /// Neither direction gives the rule a component name.
        /// </summary>
        public string EncodeComponentName(object owner) => null;

        public string DecodeComponentName(ObjectDescriptor component) => null;
    }
}
