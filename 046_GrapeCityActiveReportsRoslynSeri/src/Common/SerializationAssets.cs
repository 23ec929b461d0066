/*
 * Shared contracts for serialization: the converter interface that CodeDomConverter implements for
 * values and component names, plus enums for access modifiers, target language, generated file
 * kinds and collection writing modes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.RoslynSerializer.Common.Converters;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
    public interface ICodeDomConverter
    {
        BaseDescriptor Encode(CodeDomEncodingContext ctx, object value);

        object Decode(CodeDomDecodingContext ctx, ObjectDescriptor descriptor);

        string EncodeComponentName(object owner);

        string DecodeComponentName(ObjectDescriptor component);
    }

    [Flags]
    public enum AccessModifiers
    {
        /// <summary>
        /// Flags enum: Private is zero, meaning no flag is set, and ProtectedInternal combines 4
        /// and 8 into 12.
        /// </summary>
        Private = 0,
        Public = 1,
        Protected = 1 << 2,
        Internal = 1 << 3,
        ProtectedInternal = Protected | Internal
    }

    public enum CodeLanguage
    {
        CSharp = 0,
        VisualBasic = 1,
    }

    public enum CodeType
    {
        Main              = 0,
        Designer          = 1,
        Resx              = 2,
        MainBase          = 3,
        DesignerBase      = 4,
        ResxDefaultBase   = 5,
    }

    /// <summary>
    /// Add is the per-item mode; EncodeCollection chooses AddRange when the collection exposes a
    /// single-parameter AddRange.
    /// </summary>
    public enum CollectionWritingModes
    {
        Add = 0,
        AddRange,
    }
}
