/*
 * Parses a template string into an ordered list of segments, and evaluates it by joining each
 * segment's output with no separator. parse tries three shapes in order: the whole string as one
 * "=" formula, then text that mixes {placeholder} parts with literal runs, and finally the whole
 * string as one literal. Placeholder text is split into expression and format at the first
 * unescaped colon, trimmed, and handed to the built-in segment builders. Backslash-escaped braces
 * are swapped for marker words before matching and restored afterwards.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TemplateSyntaxEngine : ISyntaxEngine<ITemplateSyntaxExpression, ITemplateProxy, string>, ISyntaxParser<ITemplateSyntaxExpression>
    {
        private static _TemplateSyntaxEngine? _defaultSyntaxEngine0;
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _TemplateSyntaxEngine _defaultSyntaxEngine()
        {
            if(_defaultSyntaxEngine0 == null) {
                _defaultSyntaxEngine0 = new _TemplateSyntaxEngine();
                return _defaultSyntaxEngine0;
            }
            return _defaultSyntaxEngine0;
        }
        public ITemplateSyntaxExpression? parse(string expression)
        {
            if(expression == null) {
                return null;
            }
            ITemplateSegment? segment=this._templateSegment(expression);
            if(segment != null) {
                return new TemplateSyntaxExpression(expression, new List<ITemplateSegment>{segment});
            }
            List<ITemplateSegment> segmentList=this._templateSegmentList(expression);
            if(segmentList.Count>0) {
                return new TemplateSyntaxExpression(expression, segmentList);
            }
            else {
                // _templateSegmentList already emits a literal for any non-empty text without
                // braces, so this branch is reached for the empty string.
                _LiteralTemplateSegment literalTemplateSegment=new _LiteralTemplateSegment(expression);
                return new TemplateSyntaxExpression(expression, new List<ITemplateSegment>{literalTemplateSegment});
            }
        }
        public string evaluate(ITemplateSyntaxExpression syntaxEpression, ITemplateProxy proxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            if(syntaxEpression == null) {
                return null!;
            }
            return (syntaxEpression.segments.map(segment=>segment.evaluate(proxy, pluginOptions, pluginCollection))).join(@"");
        }
        private ITemplateSegment? _templateSegment(string a)
        {
            // The pattern needs the whole string to start with optional spaces and '=': " =A1+B1"
            // qualifies, "x=1" does not.
            RegExp templateSegmentRegex=new RegExp(@"^\s*\=.+\s*$", @"g");
            RegExpArray? m1= templateSegmentRegex.exec(a);
            if(m1 == null) {
                return null;
            }
            string segmentExpression=m1[0]!;
            string? format=null;
            // Splits off the format at the leftmost colon not preceded by a backslash. For
            // "=SUM(A1):0.00" the match is "):0.00" at index 7, so format is "0.00" and the
            // expression is "=SUM(A1)". Index+1 keeps the matched leading character in the
            // expression.
            RegExp formatRegex=new RegExp(@"([^\\]\:.+)$", @"");
            RegExpArray? m2= formatRegex.exec(segmentExpression);
            if(m2!= null) {
                format=m2[0]!.substring(2d);
                segmentExpression=segmentExpression.substring(0d, m2.index+1d);
            }
            segmentExpression = _EscapedCharacterStringUtility._trim(segmentExpression);
            return _BuildInTemplateSegmentBuilderCollection._defaultBuildInTemplateSegmentBuilders()._templateSegment(segmentExpression, format, null, null);
        }
        private List<ITemplateSegment> _templateSegmentList(string a)
        {
            List<ITemplateSegment> segmentList=new List<ITemplateSegment>();
            // Escaped braces become marker words so the placeholder pattern below cannot match
            // them.
            string text=this._bracketCharacterReplace(a);
            RegExp regex=new RegExp(@"\{[^\}]+\}", @"g");
            double lastIndex=0d;
            double length=text.Length;
            // Walks the matches from left to right. For "a{x}b" it pushes the literal "a", then
            // the segment built from "x", and sets lastIndex to 4. After the final miss it pushes
            // the literal "b", taken from index 4 to the end.
            while(true) {
                RegExpArray? m= regex.exec(text);
                if(m == null) {
                    if(lastIndex != length) {
                        segmentList.push(new _LiteralTemplateSegment(this._escapedCharacterReplace(text.substring(lastIndex))));
                    }
                    break;
                }
                if(m.index != 0d) {
                    segmentList.push(new _LiteralTemplateSegment(this._escapedCharacterReplace(text.substring(lastIndex, m.index))));
                }
                lastIndex=regex.lastIndex;
                // Drops the surrounding braces and restores escaped braces, then splits off the
                // format by the same colon rule as _templateSegment.
                string segmentExpression=this._escapedCharacterReplace(m[0]!.substring(1d, m[0]!.Length-1));
                string? format=null;
                RegExp formatRegex=new RegExp(@"([^\\]\:.+)$", @"");
                RegExpArray? m2= formatRegex.exec(segmentExpression);
                if(m2!= null) {
                    format=m2[0]!.substring(2d);
                    segmentExpression=segmentExpression.substring(0d, m2.index+1d);
                }
                segmentExpression = _EscapedCharacterStringUtility._trim(segmentExpression);
                ITemplateSegment? templateSegment=_BuildInTemplateSegmentBuilderCollection._defaultBuildInTemplateSegmentBuilders()._templateSegment(segmentExpression, format, null, null);
                segmentList.push(templateSegment!);
            }
            return segmentList;
        }
        private string _bracketCharacterReplace(string a)
        {
            return a.replace(new RegExp(@"\\(\{)", @"g"), @"\LEFT_CURLY_BRACKET").replace(new RegExp(@"\\(\})", @"g"), @"\RIGHT_CURLY_BRACKET");
        }
        /// <summary>
        /// Reverses _bracketCharacterReplace, so escaped braces reach the segments in their
        /// backslash form.
        /// </summary>
        private string _escapedCharacterReplace(string a)
        {
            return a.replace(new RegExp(@"\\(LEFT_CURLY_BRACKET)", @"g"), @"\{").replace(new RegExp(@"\\(RIGHT_CURLY_BRACKET)", @"g"), @"\}");
        }
    }
}
