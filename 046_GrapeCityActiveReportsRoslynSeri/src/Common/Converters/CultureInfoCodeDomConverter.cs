/*
 * Encodes CultureInfo values: as a constant holding the culture itself while the manager state is
 * localizable, otherwise as an inline construction from the culture's name.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Converters
{
    internal class CultureInfoCodeDomConverter : CodeDomConverter
    {
        public static readonly CultureInfoCodeDomConverter Instance = new CultureInfoCodeDomConverter();

        public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
        {
            var culture = obj as CultureInfo;
            if (culture == null)
            {
                // Any value other than a CultureInfo throws.
                throw new ArgumentException("obj");
            }

            // In localizable state the culture object is kept as a constant rather than written as
            // a constructor call.
            if (ctx.Manager.State.Localizable)
            {
                return new ConstDescriptor()
                {
                    Value = culture,
                    TypeName = typeof(CultureInfo).FullName,
                };
            }

            var descr = new ObjectDescriptor();

            // For example, a French (France) culture becomes a CultureInfo constructed from the
            // string "fr-FR".
            descr.ConstructorArguments = new BaseDescriptor[]
            {
                new ConstDescriptor() { Value = culture.Name, TypeName = typeof(string).FullName }
            };

            descr.WritingMode = WritingModes.Inline;
            descr.TypeName = typeof(CultureInfo).FullName;

            return descr;
        }
    }
}
