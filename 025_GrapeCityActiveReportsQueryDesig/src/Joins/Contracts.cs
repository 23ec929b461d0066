/*
 * Gathers shared constants and small contracts. These include build and strong-name constants, a
 * token-factory delegate and a source-scanner interface built on Irony's parsing types, a packed
 * token-data struct, parse-tree callbacks and initialisation hooks. It also declares thin
 * abstractions over HTTP messages, request handling and a byte channel. Only the struct carries
 * layout logic; everything else is a signature that implementers fill in.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Irony.Ast;
using Irony.Parsing;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal static class BuildInfo
    {
        public const string Version = "2.0.2.0";
    }

    internal static class StrongNameKeys
    {
        public const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
        public const string ARPublicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
    }

    /// <summary>
    /// Callback shape for building a token for a terminal from the parsing context and the scanner.
    /// </summary>
    internal delegate Token TokenFactory(Terminal kind, ParsingContext context, ISourceScanner scanner);

    /// <summary>
    /// Exposes the text being scanned, a settable location and two settable positions, and token
    /// creation with or without a value.
    /// </summary>
    internal interface ISourceScanner
    {
        string Text { get; }
        SourceLocation Location { get; set; }
        int Position { get; set; }
        int PreviewPosition { get; set; }
        char PreviewChar { get; }
        char NextPreviewChar { get; }
        Token CreateToken(Terminal kind);
        Token CreateToken(Terminal kind, object value);
        bool MatchSymbol(string symbol);
        bool EOF();
    }

    /// <summary>
    /// Explicit layout overlays the fields: Value spans bytes 0 to 3, TerminalIndex is byte 0,
    /// TokenSubType is byte 1 and TerminalFlags is bytes 2 and 3, so writing any field changes
    /// Value. On little-endian hardware, TerminalIndex 5, TokenSubType 2 and TerminalFlags 1 give
    /// Value 0x00010205, which is 66053.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct TokenData
    {
        [FieldOffset(0)]
        public int Value;
        /// <summary>
        /// Because it is a byte, a terminal index stored here must lie in 0 to 255.
        /// </summary>
        [FieldOffset(0)]
        public byte TerminalIndex;
        [FieldOffset(1)]
        public byte TokenSubType;
        /// <summary>
        /// On little-endian hardware, a negative short here sets the top bit of Value and so makes
        /// Value negative.
        /// </summary>
        [FieldOffset(2)]
        public short TerminalFlags;
    }

    internal delegate void ParseNodeAction(ParseTreeNode node);

    /// <summary>
    /// Like ParseNodeAction, but it also receives the ParsingContext.
    /// </summary>
    internal delegate void ParseEventHandler(ParsingContext context, ParseTreeNode node);

    internal interface ISampleRunner
    {
        string RunSample(SampleRequest request);
    }

    internal interface IParseNode
    {
        int Position { get; }
        IEnumerable GetChildNodes();
    }

    internal interface IInitializable
    {
        void Init(AstContext session, ParseTreeNode node);
    }

    /// <summary>
    /// Takes the same parameters as IInitializable.Init.
    /// </summary>
    internal delegate void InitAction(AstContext session, ParseTreeNode node);

    internal delegate object ObjectFactory();

    internal interface IRequestHandler
    {
        bool ProcessRequest(IRequestContext context);
    }

    /// <summary>
    /// Takes the same parameters as Stream.Read: a buffer, an offset into it and a byte count.
    /// </summary>
    internal delegate int ByteReader(byte[] buffer, int offset, int count);

    internal interface IHttpMessage
    {
        Stream Body { get; }
        Encoding Encoding { get; set; }
        NameValueCollection Headers { get; }
    }

    internal interface IHttpRequest : IHttpMessage
    {
        string HttpMethod { get; }
        Uri Url { get; }
        NameValueCollection QueryString { get; }
        string ContentType { get; }
        Stream InputStream { get; }
    }

    internal interface IHttpResponse : IHttpMessage
    {
        string Status { get; set; }
        int StatusCode { get; set; }
        int SubStatusCode { get; set; }
        string StatusDescription { get; set; }
        string ContentType { get; set; }
        TextWriter Output { get; }
        Stream OutputStream { get; }
        void Write(string text);
        void Flush();
        void End();
    }

    internal interface IHttpContext
    {
        IHttpRequest Request { get; }
        IHttpResponse Response { get; }
    }

    internal interface IMessageChannel
    {
        InputStream Receive();
        void Send(byte[] data);
    }
}
