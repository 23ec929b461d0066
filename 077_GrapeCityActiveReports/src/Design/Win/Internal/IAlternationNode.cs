/*
 * Declares access to alternating style values: GetAlternatingValues and SetAlternation work by
 * index, with MaxIndex as the bound, alongside the style expressions.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IAlternationNode
    {
        string SettingName { get; }

        Int32 MaxIndex { get; }

        IList<StyleBinding> GetStyleExpressions();

        StyleValueSet GetAlternatingValues(Int32 index);

        void SetAlternation(Int32 alteringIndex, Style styleValue);
    }
}
