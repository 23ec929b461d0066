/*
 * Writes a report's data as JSON text. Export checks its arguments and has DataMemberBuilder build
 * a DataMember tree for the target device. WriteData then walks that tree: WriteMember emits one
 * field, object or array, and WriteMembers writes the children with commas between them. With
 * Formatted set, a prefix starting with a newline grows by one tab per level and is written before
 * each property name and closing bracket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
    public static class JsonExport
    {
        public static void Export(IReport report, TextWriter writer, JsonExportSettings settings = null)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // Passes CancellationToken.None, so this overload cannot be cancelled.
            Export(report, writer, CancellationToken.None, settings);
        }

        public static void Export(
            IReport report,
            TextWriter writer,
            CancellationToken cancel,
            JsonExportSettings settings = null)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            // Null settings mean the Export target and default options: unformatted output with
            // unquoted property names.
            var data = DataMemberBuilder.GetData(report, settings?.Target ?? TargetDeviceKind.Export);
            WriteData(settings ?? new JsonExportSettings(), writer, data, cancel);
        }

        internal static void WriteData(JsonExportSettings settings, TextWriter writer, DataMember data, CancellationToken cancel)
        {
            // Cancellation is swallowed, so Export returns normally and the writer keeps whatever
            // partial JSON was already written.
            try
            {
                WriteMember(settings, writer, settings.Formatted ? Environment.NewLine : string.Empty, data, false, cancel);
            }
            catch (OperationCanceledException)
            {
                // cancelling export
            }
        }

        static void WriteMembers(JsonExportSettings settings, TextWriter writer, string tabs, IEnumerable<DataMember> data, bool writeName, CancellationToken cancel)
        {
            // Members with a null value and no children are skipped, so null fields and empty
            // objects or arrays are left out rather than written as null. The comma is glued only
            // between the members that remain, and cancellation is checked before each write.
            foreach (var action in data.WithCancellation(cancel).Where(item => item.Value != null || (item.Children != null && item.Children.Any()))
                .Select(x => new System.Action(()=> WriteMember (settings, writer, tabs, x, writeName, cancel)))
                .GlueBy(() => writer.Write(',')))
            {
                cancel.ThrowIfCancellationRequested();
                action();
            }
        }

        static void WriteMember(JsonExportSettings settings, TextWriter writer, string tabs, DataMember dataMember, bool writeName, CancellationToken cancel)
        {
            // Example with Formatted, a root object and field a = 1: the children get a newline
            // plus one tab, so the output is "{", then newline, tab and "a: 1", then newline and
            // "}".
            var membersTabs = settings.Formatted ? tabs + "\t" : tabs;
            if (!string.IsNullOrEmpty(dataMember.Name) & writeName)
            {
                writer.Write(tabs);
                if (settings.QuotePropertyNames)
                {
                    writer.Write('"');
                }
                writer.Write(FormatName(dataMember.Name));
                if (settings.QuotePropertyNames)
                {
                    writer.Write('"');
                }
                writer.Write(settings.Formatted ? ": " : ":");
            }
            if (dataMember.Type == DataType.Collection)
            {
                // Array items are written without names, so no prefix precedes each item.
                writer.Write("[");
                WriteMembers(settings, writer, membersTabs, dataMember.Children, false, cancel);
                writer.Write(tabs);
                writer.Write("]");
            }
            else if (dataMember.Type == DataType.Field)
            {
                // Only booleans and numeric types are written bare; strings, dates and other
                // values are escaped and quoted. A null value reaches here only for a root field,
                // because WriteMembers drops null children, and it is written as bare null.
                var isString = dataMember.Value!=null && !IsNumericTypeOrBoolean(dataMember.Value);
                if (isString)
                {
                    writer.Write("\"");
                }
                writer.Write(FormatValue(dataMember.Value));
                if (isString)
                {
                    writer.Write("\"");
                }
            }
            else
            {
                // Anything not a collection or field is written as an object whose children carry
                // their names.
                writer.Write("{");
                WriteMembers(settings, writer, membersTabs, dataMember.Children, true, cancel);
                writer.Write(tabs);
                writer.Write("}");
            }
        }

        // Replace special symbols
        static string FormatValue(object value)
        {
            // Booleans are handled before conversion because their string form would be
            // capitalized.
            if (value is bool booleanValue)
            {
                return booleanValue ? "true" : "false";
            }

            if (value == null)
            {
                return "null";
            }

            var builder = new StringBuilder(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            builder.Replace("\\", "\\\\");  // should go first
            builder.Replace("/", "\\/");
            builder.Replace("\"", "\\\"");
            builder.Replace("\r", "\\u000d");
            builder.Replace("\n", "\\u000a");
            return builder.ToString();
        }

        /// <summary>
        /// Colons become underscores, e.g. "a:b" becomes "a_b"; no other character is changed.
        /// </summary>
        static string FormatName(string name)
        {
            return name.Replace(":", "_");
        }

        /// <summary>
        /// Expects a non-null value; Char, DateTime and String type codes return false.
        /// </summary>
        public static bool IsNumericTypeOrBoolean(object o)
        {
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Boolean:
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
    }
}
