/*
 * Encodes System.Drawing.Color values as member descriptors that the base converter's GetValue can
 * resolve back into colours, while decoding is left entirely to the base converter. ColorInstance
 * is a shared instance.
 */
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.Converters
{
    internal class ColorCodeDomConverter : CodeDomConverter
    {
        public static readonly ColorCodeDomConverter ColorInstance = new ColorCodeDomConverter();

        public override object Decode(CodeDomDecodingContext ctx, ObjectDescriptor descr)
        {
            return base.Decode(ctx, descr);
        }

        public override BaseDescriptor Encode(CodeDomEncodingContext ctx, object obj)
        {
            // Known colours are written as a static Color or SystemColors member. All others are rebuilt with
            // FromArgb(alpha, red, green, blue).
            var color = (Color)obj;

            if(color.IsKnownColor)
            {
                // Owner is SystemColors for system colours so the static member lookup on decode
                // searches the right type.
                MemberDescriptor md = new MemberDescriptor()
                {
                    Name = color.IsEmpty ? "Empty" : color.Name ?? "",
                    Owner = color.IsSystemColor ? typeof(SystemColors).FullName : typeof(Color).FullName
                };
                return md;
            }

            // For example, a custom colour with alpha 128 becomes FromArgb(128, R, G, B), alpha
            // first, with each byte tagged as int.
            MemberDescriptor desc = new MemberDescriptor()
            {
                MemberType = MemberTypes.Method,
                Owner = "System.Drawing.Color",
                Name = "FromArgb",
                Arguments = new BaseDescriptor[]
                {
                    new ConstDescriptor(){Value = color.A, TypeName = "int"},
                    new ConstDescriptor(){Value = color.R, TypeName="int"},
                    new ConstDescriptor(){Value = color.G, TypeName="int"},
                    new ConstDescriptor(){Value = color.B, TypeName="int"},
                }
            };

            return desc;
        }
    }
}
