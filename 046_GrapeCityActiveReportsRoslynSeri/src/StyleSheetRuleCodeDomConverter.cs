/*
 * Writes a style sheet rule as an inline constructor call with constant arguments and rebuilds it
 * from those arguments, so the rule's CSS text, class name and optional parent class name survive
 * a round trip. The number of arguments, two or three, is what tells Decode which constructor to
 * call.
 */
using System;
using MivoVia;
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    internal class StyleSheetRuleCodeDomConverter : ICodeDomConverter
    {
        public static StyleSheetRuleCodeDomConverter Instance { get; } = new StyleSheetRuleCodeDomConverter();

        public BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
        {
            // A null object and an object that is not a StyleSheetRule both throw
            // ArgumentNullException.
            var original = obj as StyleSheetRule ?? throw new ArgumentNullException(nameof(obj));

            // The parent's class name is added as a third argument only when a parent rule exists;
            // for example a rule "child" under "base" encodes as CSS text, "child", "base".
            var args = original.ParentStyleSheetRule != null
                ? new BaseDescriptor[] {
                    new ConstDescriptor { Value = original.CSSText },
                    new ConstDescriptor { Value = original.ClassName },
                    new ConstDescriptor { Value = original.ParentStyleSheetRule.ClassName }
                    }
                : new BaseDescriptor[] {
                    new ConstDescriptor { Value = original.CSSText },
                    new ConstDescriptor { Value = original.ClassName }
                    };
            return new ObjectDescriptor()
            {
                ConstructorArguments = args,
                WritingMode = WritingModes.Inline,
                TypeName = typeof(StyleSheetRule).FullName
            };
        }

        public object Decode(CodeDomDecodingContext ctx, ObjectDescriptor descriptor)
        {
            var args = DecodeArgs(descriptor.ConstructorArguments);

            // Any count other than two or three, including the empty array DecodeArgs returns for
            // no arguments, throws; each value is cast to string, so a non-string constant fails
            // with a cast error.
            return args.Length switch
            {
                2 => new StyleSheetRule((string)args[0], (string)args[1]),
                3 => new StyleSheetRule((string)args[0], (string)args[1], (string)args[2]),
                _ => throw new System.InvalidOperationException("Invalid number of arguments for StyleSheetRule constructor.")
            };
        }

        private object[] DecodeArgs(BaseDescriptor[] arguments)
        {
            if (arguments.Length == 0) return Array.Empty<object>();

            var args = new object[arguments.Length];
            for (int i = 0; i < arguments.Length; i++)
            {
                // Only constant descriptors are accepted, matching what Encode writes; any other
                // descriptor kind throws.
                if (arguments[i] is ConstDescriptor constDesc)
                    args[i] = constDesc.Value;
                else
                    throw new System.InvalidOperationException("Invalid argument type in constructor.");
            }
            return args;
        }

        /// <summary>
        /// This converter supplies no component name for a rule in either direction.
        /// </summary>
        public string? EncodeComponentName(object owner) => null;

        public string? DecodeComponentName(ObjectDescriptor component) => null;
    }
}
