using System;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PathWithStyleOptionContentValidator : _BaseValidator<string>
    {
        public _PathWithStyleOptionContentValidator(bool strictMode=true) : base(strictMode)
        {
        }

        /// <summary>
        /// Accepts content of the form "path:&lt;expression&gt;" or a named Excel pattern, which is
        /// rewritten into that form. Null yields the "Dotted-5%" default. Anything else is reported
        /// and returned unchanged.
        /// </summary>
        public override string validate(string content, string propName, object instance)
        {
            if (content == null)
            {
                return _getDefaultPathWithStyleContent();
            }

            var splitResult = content.split(":");

            // With exactly two parts, only the name "path" with an expression the path builder
            // accepts passes. Any other two-part content falls through to the error rather than to
            // the named-pattern lookup.
            if (splitResult.Count == 2)
            {
                var patternName = splitResult[0];
                var patternValue = splitResult[1];
                if(patternName == "path" && _PathBuilder._defaultPathBuilder._buildPathFromExpression(patternValue) != null)
                {
                    return content;
                }
            }
            else
            {
                // Reached for any part count other than two, including content with no colon, and
                // the whole content string is used as the pattern name. Content with several
                // colons is also looked up this way.
                var patternDefinition = _ExcelNamedPatternList.defaultExcelPattern.pattern.get(content);
                if(patternDefinition != null)
                {
                    return "path:" + string.Join(" ", patternDefinition);
                }
            }
            
            _processError(content, ErrorCode.UnexpectedValue);
            return content;
        }

        private string _getDefaultPathWithStyleContent()
        {
            // The default content is built the same way as a named-pattern match, using the
            // "Dotted-5%" entry.
            return "path:"+string.Join(" ", _ExcelNamedPatternList.defaultExcelPattern.pattern.get("Dotted-5%"));
        }
    }
}
