/*
 * Converts between plain text and type/value tokens embedded in template strings, where each token
 * is a small JSON object wrapped in "<%" and "%>". _toTemplateString writes one token, and _parse
 * splits a string into a list where text between tokens becomes "text" entries and each token is
 * read back through FromJson. ToJson inserts values as they are, and FromJson captures each field
 * only up to the next double quote.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class StringObject: IStringObject
    {
        string _type;
        public string type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        string _value;
        public string value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }

        public StringObject(string type, string value)
        {
            this.type = type;
            this.value = value;
        }

        static string ToJsonPair(string key, string value)
        {
            return '"' + key + "\":\"" + value + '"';
        }

        static string ToJson(IStringObject obj)
        {
            return '{' + StringObject.ToJsonPair("type", obj.type) + ',' + StringObject.ToJsonPair("value", obj.value) + '}';
        }

        static IStringObject FromJson(string json)
        {
            // The lazy group stops at the first closing quote; a field absent from the JSON leaves
            // its match null.
            var typeRegExp = new RegExp(@"""type"":""(.*?)""", "");
            var valueRegExp = new RegExp(@"""value"":""(.*?)""", "");

            var typeMatch = json.match(typeRegExp);
            var valueMatch = json.match(valueRegExp);

            var type = typeMatch == null ? null : typeMatch.get(1);
            var value = valueMatch == null ? null : valueMatch.get(1);

            return new StringObject(type, value);
        }

        public static string _toTemplateString(IStringObject obj)
        {
            if (obj != null)
            {
                return "<%" + StringObject.ToJson(obj) + "%>";
            }
            // A null object yields an empty string rather than a token.
            return "";
        }

        public static List<IStringObject> _parse(string str)
        {
            var regExp = new RegExp(@"<%(.*?)%>", "g");
            var num = 0d;
            var list = new List<IStringObject>();
            var match = null as RegExpArray;

            // The "g" flag makes each exec call resume after the previous match, so tokens are
            // visited left to right.
            while ((match = regExp.exec(str)) != null)
            {
                var index = (double)match.index;
                // For "ab<%{...}%>c", the first match has index 2, so "ab" is pushed before the
                // token, and num then moves past the token's end.
                if (index > num)
                    list.push(new StringObject("text", str.substr(num, index - num)));
                list.push(FromJson(match.get(1)));
                num = index + (double)match.get(0).Length;
            }

            if (num < str.Length)
                list.push(new StringObject("text", str.substr(num, str.Length)));

            return list;
        }
    }
}
