/*
 * Declares the parts that HTTP messages share: a body stream, a settable text encoding, and
 * headers.
 */
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal interface IHttpMessage
    {
        Stream Body { get; }
        Encoding Encoding { get; set; }
        NameValueCollection Headers { get; }
    }
}
