/*
 * Declares the kinds of wiki markup terminal, from plain text through elements, formats, headings,
 * lists and blocks to tables. It also declares a separate list of block types such as escaped
 * text, code blocks, anchors, links, URLs, file links and images.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Grammar;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Parser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals.WikiTerminals
{
    internal enum WikiTermType
    {
        Text,
        Element,
        Format,
        Heading,
        List,
        Block,
        Table
    }

    internal enum WikiBlockType
    {
        EscapedText,
        CodeBlock,
        Anchor,
        LinkToAnchor,
        Url,
        FileLink,
        Image
    }
}
