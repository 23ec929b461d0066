/*
 * Page designer enums: corner flags, where a parameter's default value comes from, the result of
 * name validation, the mode of the non-queried values editor, and the design data types of report
 * parameters.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [Flags]
    internal enum CornerType
    {
        None = 0x0,
        TopLeft = 0x1,
        TopRight = 0x2,
        BottomLeft = 0x4,
        BottomRight = 0x8,
        /// <summary>
        /// All equals 15, so any corner combination lies between None (0) and All.
        /// </summary>
        All = TopLeft | TopRight | BottomLeft | BottomRight
    }

    internal enum DefaultValueType
    {
        None = 0,
        FromQuery = 1,
        Predefined = 2
    }

    internal enum NameValidationResult
    {
        Ok = 0,
        NonUniq = 1,
        Invalid = 2
    }

    internal enum NonQueriedValuesEditorMode
    {
        ValidValues = 0,
        DefaultValue = 1
    }

    internal enum ReportParameterDesignDataType
    {
        Boolean = 0,
        Date = 1,
        DateTime = 2,
        Integer = 3,
        Float = 4,
        String = 5
    }
}
