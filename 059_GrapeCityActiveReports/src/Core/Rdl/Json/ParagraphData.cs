/*
 * Holds paragraph layout settings and the text runs inside them. A text run whose value starts
 * with "=" and is not marked constant is parsed as an expression and its value replaced by a named
 * placeholder.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Json
{
    internal class ParagraphData
    {
        public Style Style;
        public int ListLevel;
        public string ListStyle;
        public Length Width;
        public Length LineHeight;
        public Length HangingIndent;
        public Length LeftIndent;
        public Length RightIndent;
        public Length SpaceBefore;
        public Length SpaceAfter;
        /// <summary>
        /// Starts empty so runs can be added without a null check.
        /// </summary>
        public List<TextRunData> TextRuns = new List<TextRunData>();
    }

    internal class TextRunData
    {
        public Style Style;
        public string Value;
        public string FieldName;
        public ExpressionInfo FieldExpression;

        /// <summary>
        /// Example: "=Fields!Name.Value", null label, index 3 yields FieldName "Name" and Value
        /// "&lt;%Name/%&gt;"; a non-field expression yields "Expr3", replacing any label.
        /// textrunValue must be non-null.
        /// </summary>
        public TextRunData(string textrunValue, string label, bool isConst, int index)
        {
            Value = textrunValue;
            FieldName = label;
            if (textrunValue.Trim().StartsWith("="))
            {
                if (!isConst)
                {
                    FieldExpression = ExpressionInfo.FromString(textrunValue);

                    if (IsField(textrunValue))
                    {
                        var start = textrunValue.IndexOf("!") + 1;
                        var end = textrunValue.IndexOf(".");
                        // A given label takes precedence; the field name is cut only when none was
                        // passed.
                        FieldName ??= textrunValue.Substring(start, end - start);
                    }
                    else
                    {
                        FieldName = $"Expr{index}";
                    }
                    Value = $"<%{FieldName}/%>";
                }
            }
        }

        private bool IsField(string source) => source.Trim().StartsWith("=Fields");
    }

    internal struct StyleLevel
    {
        public string Style;
        public int Level;

        public StyleLevel(string style, int level)
        {
            Style = style;
            Level = level;
        }
    }
}
