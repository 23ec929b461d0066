/*
 * Data holders for rich text content. A Paragraph holds its TextRun2 runs along with style, list
 * settings and indent and spacing lengths. A TextRun2 turns a non-constant expression into a
 * "<%name/%>" placeholder with a field name. ListLevelInfo pairs a list style with a nesting
 * level.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal class Paragraph
    {
        public List<TextRun2> TextRuns = new List<TextRun2>();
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
    }

    internal class TextRun2
    {
        public Style Style;
        public string Value;
        public string FieldName;
        public ExpressionInfo FieldExpression;
        
        /// <summary>
        /// A value that starts with "=" and is not constant is parsed into FieldExpression and
        /// replaced by a placeholder. For example, "=Fields!Amount.Value" with a null label gives
        /// FieldName "Amount", from index 8 up to the "." at 14, and Value "&lt;%Amount/%&gt;". A
        /// field reference keeps a non-null label. Any other expression, such as "=Sum(1)" at index
        /// 3, always becomes "Expr3". Constant text and text without a leading "=" keep the value
        /// as given.
        /// </summary>
        public TextRun2(string textrunValue, string label, bool isConst, int index)
        {
            Value = textrunValue;
            FieldName = label;
            if (textrunValue.Trim().StartsWith("="))
            {
                if (isConst == false)
                {
                    FieldExpression = ExpressionInfo.Parse(textrunValue);
                    if (IsFieldReference(textrunValue))
                    {
                        int fromName = textrunValue.IndexOf("!") + 1;
                        int tillName = textrunValue.IndexOf(".");
                        FieldName = FieldName ?? textrunValue.Substring(fromName, (tillName - fromName));
                    }
                    else
                    {
                        FieldName = "Expr" + index.ToString();
                    }
                    Value = "<%" + FieldName + "/%>";
                }
            }
        }

        /// <summary>
        /// The check is an ordinal, case-sensitive prefix test on the trimmed text.
        /// </summary>
        private bool IsFieldReference(string value)
        {
            return value.Trim().StartsWith("=Fields");
        }
    }

    internal struct ListLevelInfo
    {
        public string Style;
        public int Level;

        public ListLevelInfo(string style, int level)
        {
            Style = style;
            Level = level;
        }
    }
}
