/*
 * Converts between lists of typed string parts and template strings where each non-text part is
 * embedded as a <%{"type":"…","value":"…"}%> marker. _toTemplateString wraps one object's type and
 * value in such a marker, and _parse reads that form back. _parse scans a string for markers and
 * decodes each one through FromJson. Each stretch of plain text before, between or after the
 * markers becomes an object of type "text".
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class StringObject : IStringObject
    {
        private string _type;
        private string _value;

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string value
        {
            get { return _value; }
            set { _value = value; }
        }

        public StringObject(string type, string value)
        {
            this.Type = type;
            this.value = value;
        }

        private static string FormatPair(string name, string text)
        {
            return "\"" + name + "\":\"" + text + "\"";
        }

        private static string ToJson(IStringObject obj)
        {
            return "{" + StringObject.FormatPair("type", obj.Type) + "," + StringObject.FormatPair("value", obj.value) + "}";
        }

        private static IStringObject FromJson(string json)
        {
            // Each pattern captures lazily up to the next double quote, so a captured value ends
            // at its first quote; a field with no match yields null.
            RegExp exp = new RegExp("\"type\":\"(.*?)\"", "");
            RegExp exp2 = new RegExp("\"value\":\"(.*?)\"", "");
            RegExpArray typeMatch = StringExtension.match(json, exp);
            RegExpArray valueMatch = StringExtension.match(json, exp2);
            string type = (typeMatch != null) ? ArrayExtension.get<string>((List<string>)typeMatch, 1) : null;
            string value = (valueMatch != null) ? ArrayExtension.get<string>((List<string>)valueMatch, 1) : null;
            return new StringObject(type, value);
        }

        public static string _toTemplateString(IStringObject obj)
        {
            if (obj != null)
            {
                return "<%" + StringObject.ToJson(obj) + "%>";
            }
            // A null object gives an empty string rather than a marker.
            return "";
        }
        
        public static List<IStringObject> _parse(string str)
        {
            RegExp exp = new RegExp("<%(.*?)%>", "g");
            List<IStringObject> items = new List<IStringObject>();
            // lastEnd marks where the previous marker ended, so each gap before a marker becomes a
            // "text" item; for "a<%{...}%>b" the items are text "a", the decoded object, then text
            // "b".
            double lastEnd = 0d;

            RegExpArray array;
            while ((array = exp.exec(str)) != null)
            {
                double index = array.index;
                if (index > lastEnd)
                {
                    items.push(new StringObject("text", StringExtension.substr(str, lastEnd, index - lastEnd)));
                }
                items.push(StringObject.FromJson(ArrayExtension.get<string>((List<string>)array, 1)));
                // Group 0 is the whole marker, so lastEnd moves past its closing %>.
                lastEnd = index + ArrayExtension.get<string>((List<string>)array, 0).Length;
            }
            // Text after the last marker, or the whole string when there are no markers, becomes
            // one final "text" item.
            if (lastEnd < str.Length)
            {
                items.push(new StringObject("text", StringExtension.substr(str, lastEnd, (double)str.Length)));
            }
            return items;
        }
    }
}
