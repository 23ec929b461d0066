/*
 * Lets header collections be read and written with HttpRequestHeader values instead of raw
 * strings, by translating each value to the name sent on the wire. Whether lookups ignore case
 * depends on the collection's own comparer; HttpResponse builds its collection with
 * OrdinalIgnoreCase.
 */
using System;
using System.Collections.Specialized;
using System.Net;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class HeaderExtensions
    {
        public static string Get(this NameValueCollection headers, HttpRequestHeader header)
        {
            return headers.Get(ToString(header));
        }

        public static void Set(this NameValueCollection headers, HttpRequestHeader header, string value)
        {
            headers.Set(ToString(header), value);
        }

        /// <summary>
        /// Enum names of multi-word headers have no hyphen (CacheControl), so those names are
        /// spelled out here. Every other value falls back to its enum name, which matches
        /// single-word headers such as Host or Accept. Example: ContentType maps to "Content-Type",
        /// so HttpResponse.ContentType and a raw "content-type" entry in Headers reach the same
        /// slot.
        /// </summary>
        private static string ToString(HttpRequestHeader value)
        {
            switch (value)
            {
                case HttpRequestHeader.CacheControl: return "Cache-Control";
                case HttpRequestHeader.KeepAlive: return "Keep-Alive";
                case HttpRequestHeader.TransferEncoding: return "Transfer-Encoding";
                case HttpRequestHeader.ContentLength: return "Content-Length";
                case HttpRequestHeader.ContentType: return "Content-Type";
                case HttpRequestHeader.ContentEncoding: return "Content-Encoding";
                case HttpRequestHeader.ContentLanguage: return "Content-Language";
                case HttpRequestHeader.ContentLocation: return "Content-Location";
                case HttpRequestHeader.ContentMd5: return "Content-MD5";
                case HttpRequestHeader.ContentRange: return "Content-Range";
                case HttpRequestHeader.LastModified: return "Last-Modified";
                case HttpRequestHeader.AcceptCharset: return "Accept-Charset";
                case HttpRequestHeader.AcceptEncoding: return "Accept-Encoding";
                case HttpRequestHeader.AcceptLanguage: return "Accept-Language";
                case HttpRequestHeader.IfMatch: return "If-Match";
                case HttpRequestHeader.IfModifiedSince: return "If-Modified-Since";
                case HttpRequestHeader.IfNoneMatch: return "If-None-Match";
                case HttpRequestHeader.IfRange: return "If-Range";
                case HttpRequestHeader.IfUnmodifiedSince: return "If-Unmodified-Since";
                case HttpRequestHeader.MaxForwards: return "Max-Forwards";
                case HttpRequestHeader.ProxyAuthorization: return "Proxy-Authorization";
                case HttpRequestHeader.UserAgent: return "User-Agent";
                default: return value.ToString();
            }
        }
    }
}
