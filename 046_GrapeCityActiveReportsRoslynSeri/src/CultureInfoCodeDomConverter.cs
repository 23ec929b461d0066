/*
 * Turns a CultureInfo value into a descriptor tree for a constructor call that takes the culture's
 * name string, so the serializer can write code that recreates the culture. The shared Instance
 * holds no state, so one object serves every call.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.RoslynSerializer
{
    /// <summary>
    /// Converts CultureInfo value into CodeObjectCreateExpression.
    /// </summary>
    /// <remarks>
    /// Generated code looks like below.
    /// <code>
    /// this.Culture = new System.Globalization.CultureInfo("ja-JP");
    /// </code>
    /// </remarks>
    internal class CultureInfoCodeDomConverter : CodeDomConverter
    {
        /// <summary>
        /// instance of CultureInfoCodeDomConverter
        /// </summary>
        public static readonly CultureInfoCodeDomConverter Instance = new CultureInfoCodeDomConverter();

        /// <inheritdoc />
        public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
        {
            // Any value that is not a CultureInfo, null included, is rejected with an
            // ArgumentException whose message is only the parameter name.
            if (!(obj is CultureInfo instance))
                throw new ArgumentException(nameof(obj));
            // The culture is carried only by its Name, such as "ja-JP", stored as a String
            // constant.
            var expr = new ConstDescriptor
            {
                Value = instance.Name,
                TypeName = typeof(String).FullName
            };
            
            // That constant is the only constructor argument, so the result describes new
            // System.Globalization.CultureInfo("ja-JP"), written in LocalVar mode.
            return new ObjectDescriptor
            {
                WritingMode = WritingModes.LocalVar,
                TypeName = typeof(CultureInfo).FullName,
                ConstructorArguments = new BaseDescriptor[] { expr }
            };
        }
    }
}
