/*
 * Splits a byte buffer into line ranges and a query string into key/value pairs with decoded
 * values.
 */
using System;
using System.Collections.Generic;
using System.Net;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal static class TextExtensions
{
    /// <summary>
    /// Lines end at LF (10), and a CR (13) just before it is dropped from the length; for example,
    /// the bytes of "ab\r\nc" give (0,2) and (4,1). A trailing LF adds no empty final range, and a
    /// null buffer yields nothing.
    /// </summary>
    public static IEnumerable<LineRange> GetLineRanges(this byte[] bytes)
    {
        if (bytes != null)
        {
            int start = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] == 10)
                {
                    int length = i - start;
                    if (length > 0 && bytes[i - 1] == 13)
                    {
                        length--;
                    }
                    yield return new LineRange(start, length);
                    start = i + 1;
                }
            }
            if (start < bytes.Length)
            {
                yield return new LineRange(start, bytes.Length - start);
            }
        }
    }

    /// <summary>
    /// The key runs from the current start to '=', and the value runs up to the next '&amp;' and is
    /// URL-decoded, while the key is not. For example, "?a=1&amp;b=x%20y" gives (a,"1") and (b,"x
    /// y"). A segment without '=' becomes part of the following key, so "?x&amp;a=1" gives the key
    /// "x&amp;a".
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> ParseQueryString(this string query)
    {
        int start = 0;
        if (query.StartsWith("?"))
        {
            start = 1;
        }
        int i = start;
        while (i < query.Length)
        {
            if (query[i] == '=')
            {
                string key = query.Substring(start, i - start);
                int end = query.IndexOf('&', i + 1);
                end = ((end >= 0) ? (end - 1) : (query.Length - 1));
                string value = WebUtility.UrlDecode(query.Substring(i + 1, end - i));
                yield return new KeyValuePair<string, string>(key, value);
                i = end + 1;
                start = i + 1;
            }
            i++;
        }
    }
}
