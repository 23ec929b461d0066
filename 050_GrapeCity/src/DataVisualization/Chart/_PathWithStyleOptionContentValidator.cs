/*
 * Normalizes a path-pattern string into the form "path:<expression>". Content already in that form
 * is checked by building the path from its expression. Any other content is looked up as a named
 * Excel pattern, and a match is expanded to "path:" followed by the pattern's parts joined with
 * spaces. Null gives the "Dotted-5%" pattern. Invalid content is reported and returned unchanged.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PathWithStyleOptionContentValidator : _BaseValidator<string>
	{
		public _PathWithStyleOptionContentValidator(bool strictMode = true) : base(strictMode)
		{
		}

		public override string validate(string content, string propName, object instance)
		{
			if (content == null)
			{
				return _getDefault();
			}

			// Exactly two parts are required. "path:M0 0" splits into "path" and "M0 0", while an
			// expression that contains another colon gives more parts and falls to the
			// named-pattern lookup.
			List<string> splits = content.split(":");
			if (splits.Count == 2)
			{
				string splitName = splits[0];
				string splitValue = splits[1];

				if (splitName == "path")
				{
					// check
					var result = _PathBuilder._defaultPathBuilder._buildPathFromExpression(splitValue);
					// The built path serves only as a validity check: the content is returned
					// unchanged whether or not it built.
					if (result == null)
					{
						_processError(content, ErrorCode.UnexpectedValue);
						return content;
					}
					else
					{
						return content;
					}
				}
				else
				{
					_processError(content, ErrorCode.UnexpectedValue);
					return content;
				}
			}
			else
			{
				// Content such as "Dotted-5%" is looked up by name here.
				var excelDefine = _ExcelNamedPatternList.defaultExcelPattern.pattern.get(content);
				if (excelDefine != null)
				{
					return "path:" + (excelDefine).join(" ");
				}
				else
				{
					_processError(content, ErrorCode.UnexpectedValue);
					return content;
				}
			}
		}

		private string _getDefault()
		{
			return "path:" + _ExcelNamedPatternList.defaultExcelPattern.pattern.get("Dotted-5%").join(" ");
		}
	}
}
