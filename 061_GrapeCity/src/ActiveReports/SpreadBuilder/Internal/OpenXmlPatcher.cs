/*
 * Repairs parts of an Open XML spreadsheet package, either inside the zip in place or one part
 * stream at a time. GetParts turns the settings flags into an ordered sequence of singleton steps:
 * relationships, then content types, then the workbook. For a whole package, each step goes
 * through PatchBase.PatchEntry, which buffers an entry in memory, transforms it and replaces the
 * entry with the result. For a single part, PatchFileContent chains the steps so each one receives
 * the stream the previous one returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using GrapeCity.SpreadBuilder;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal static class OpenXmlPatcher
  {
    #region Methods

    public static void Patch(string inputFile, OpenXmlTransitionalPatchSettings settings)
    {
      // A missing file is skipped silently; otherwise it is opened for reading and writing so the
      // archive can be rewritten in place.
      if (!File.Exists(path: inputFile)) return;
      using (var stream = new FileStream(inputFile, FileMode.Open, FileAccess.ReadWrite)) Patch(stream, settings);
    }

    public static void Patch(Stream stream, OpenXmlTransitionalPatchSettings settings)
    {
      // ZipArchive update mode needs a readable, writable, seekable stream, so any other stream is
      // left untouched. leaveOpen keeps the caller's stream open, and disposing the archive writes
      // the changes back to it.
      if (!stream.CanRead || !stream.CanWrite || !stream.CanSeek) return;
      using (var zip = new ZipArchive(stream, ZipArchiveMode.Update, true))
      {
        foreach (var part in GetParts(settings: settings)) part.Patch(zip: zip);
      }
    }

    internal static Stream PatchFileContent(string name, Stream inputStream, OpenXmlTransitionalPatchSettings settings)
    {
      // The result may be a different stream from inputStream, so callers must use the return
      // value. Steps whose name test fails hand the stream on as it is.
      if (!inputStream.CanSeek || !inputStream.CanRead || !inputStream.CanWrite) return inputStream;
      foreach (var part in GetParts(settings: settings)) inputStream = ((IFilePatchStep) part).PatchFileInaternal(name: name, inputStream: inputStream);
      return inputStream;
    }

    #endregion

    #region Private methods

    private static IEnumerable<IPatchStep> GetParts(OpenXmlTransitionalPatchSettings settings)
    {
      if (settings.HasFlag(flag: OpenXmlTransitionalPatchSettings.PatchRelationships)) yield return RelationshipPatcher.Instance;
      if (settings.HasFlag(flag: OpenXmlTransitionalPatchSettings.PatchContentType)) yield return ContentTypesPatcher.Instance;
      if (settings.HasFlag(flag: OpenXmlTransitionalPatchSettings.PatchWorkbook)) yield return WorkbookPatcher.Instance;
    }

    #endregion

    #region Inner Types

    /// <summary>
    /// Rewrites the matching entries of a whole package.
    /// </summary>
    private interface IPatchStep
    {
      void Patch(ZipArchive zip);
    }

    /// <summary>
    /// Transforms the content of one named part and returns the resulting stream.
    /// </summary>
    private interface IFilePatchStep : IPatchStep
    {
      Stream PatchFileInaternal(string name, Stream inputStream);
    }

    private abstract class PatchBase : IFilePatchStep
    {
      #region IFilePatchStep Members

      public abstract void Patch(ZipArchive zip);
      public abstract Stream PatchFileInaternal(string name, Stream inputStream);

      #endregion

      #region Methods

      /// <summary>
      /// Looks the entry up by exact, case-sensitive full name and does nothing if it is absent.
      /// The content is copied into a MemoryStream first because the transforms rewind their input.
      /// A null result, the base default, leaves the entry as it was.
      /// </summary>
      protected void PatchEntry(ZipArchive zip, string name)
      {
        if (!zip.Entries.Any(predicate: a => a.FullName == name)) return;

        var entry = zip.GetEntry(entryName: name);

        using (Stream inputStream = new MemoryStream())
        {
          Copy(entry: entry, stream: inputStream);

          inputStream.Position = 0;

          using (var outputStream = TransformContent(name: name, inputStream: inputStream))
          {
            if (outputStream != null) Write(zip: zip, name: name, stream: outputStream);
          }
        }
      }

      private void Copy(ZipArchiveEntry entry, Stream stream)
      {
        using (var inputStream = entry.Open()) inputStream.CopyTo(destination: stream);
      }

      private void Write(ZipArchive zip, string name, Stream stream)
      {
        // Deleting first keeps one entry per name, because CreateEntry alone would add a second
        // entry with the same name.
        zip.GetEntry(name)?.Delete();

        using (var entryStream = zip.CreateEntry(entryName: name).Open()) stream.CopyTo(destination: entryStream);
      }

      /// <summary>
      /// Null means no change; the overrides return either the rewound input or a new stream at
      /// position 0.
      /// </summary>
      protected virtual Stream TransformContent(string name, Stream inputStream) { return null; }

      #endregion
    }

    /// <summary>
    /// Makes sure [Content_Types].xml declares the workbook content type for /xl/workbook.xml.
    /// </summary>
    private class ContentTypesPatcher : PatchBase
    {
      #region Constructors

      private ContentTypesPatcher() { }

      #endregion

      #region IFilePatchStep Members

      public override void Patch(ZipArchive zip) { PatchEntry(zip: zip, name: ContentTypesName); }

      public override Stream PatchFileInaternal(string name, Stream inputStream)
      {
        // The name may carry a leading slash and differ in letter case; a null name fails the test
        // and the stream passes through.
        if (!string.Equals(name?.TrimStart('/'), ContentTypesName, StringComparison.OrdinalIgnoreCase)) return inputStream;
        return TransformContent(name: name, inputStream: inputStream);
      }

      #endregion

      #region Static readonly fields

      public static readonly IPatchStep Instance = new ContentTypesPatcher();

      #endregion

      #region Private static readonly fields

      private const string ContentTypesName = "[Content_Types].xml";
      private const string WorkbookName = "/xl/workbook.xml";
      private const string WorkbookContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
      private const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";

      #endregion

      #region Overrides

      protected override Stream TransformContent(string name, Stream inputStream)
      {
        var xmlDoc = new XmlDocument();

        try
        {
          // DTDs are refused and nothing external is resolved. CloseInput = false leaves
          // inputStream open, so it can still be rewound and returned on failure or when nothing
          // changes.
          var settings = new XmlReaderSettings {DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, CloseInput = false, };
          xmlDoc.Load(reader: XmlReader.Create(input: inputStream, settings: settings));
        }
        catch (XmlException)
        {
          // Content that does not parse is passed through unchanged, rewound because the reader
          // may already have consumed part of it. Other exception types propagate.
          inputStream.Position = 0;
          return inputStream;
        }

        var ns = new XmlNamespaceManager(nameTable: xmlDoc.NameTable);
        ns.AddNamespace(prefix: "ns", uri: ContentTypesNamespace);

        if (xmlDoc.DocumentElement.SelectSingleNode(xpath: $"ns:Override[@PartName='{WorkbookName}']", nsmgr: ns) == null)
        {
          // The element is created in the content-types namespace so that the XPath above finds it
          // on a later run.
          var overrides = xmlDoc.CreateElement("Override", ContentTypesNamespace);
          overrides.SetAttribute(name: "PartName", value: WorkbookName);
          overrides.SetAttribute(name: "ContentType", value: WorkbookContentType);
          xmlDoc.DocumentElement.AppendChild(newChild: overrides);

          var outputStream = new MemoryStream();

          var writerSettings = new XmlWriterSettings {Indent = false, NewLineHandling = NewLineHandling.None, };
          var writer = XmlWriter.Create(output: outputStream, settings: writerSettings);
          xmlDoc.Save(w: writer);
          // Flushing before rewinding ensures that all serialized bytes are in outputStream.
          writer.Flush();

          outputStream.Position = 0;
          return outputStream;
        }

        inputStream.Position = 0;
        return inputStream;
      }

      #endregion
    }

    /// <summary>
    /// Moves the r namespace declaration from sheet elements up to the workbook root element.
    /// </summary>
    private class WorkbookPatcher : PatchBase
    {
      #region Constructors

      private WorkbookPatcher() { }

      #endregion

      #region Static readonly fields

      public static readonly IPatchStep Instance = new WorkbookPatcher();

      #endregion

      #region Private static readonly fields

      /// <summary>
      /// Unlike the PartName in the content types part, zip entry names have no leading slash.
      /// </summary>
      private const string WorkbookName = "xl/workbook.xml";
      private const string MainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
      private const string RelationshipsNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

      #endregion

      #region Overrides

      public override void Patch(ZipArchive zip) { PatchEntry(zip: zip, name: WorkbookName); }

      /// <summary>
      /// This step has no name check: every stream it receives is parsed, and content that fails to
      /// parse or has no sheet declaring xmlns:r comes back rewound and unchanged.
      /// </summary>
      public override Stream PatchFileInaternal(string name, Stream inputStream) { return TransformContent(name: name, inputStream: inputStream); }

      protected override Stream TransformContent(string name, Stream inputStream)
      {
        var xmlDoc = new XmlDocument();

        try
        {
          var settings = new XmlReaderSettings {DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, CloseInput = false, };
          xmlDoc.Load(reader: XmlReader.Create(input: inputStream, settings: settings));
        }
        catch (XmlException)
        {
          inputStream.Position = 0;
          return inputStream;
        }

        var processed = false;

        var ns = new XmlNamespaceManager(nameTable: xmlDoc.NameTable);
        ns.AddNamespace(prefix: "x", uri: MainNamespace);
        ns.AddNamespace(prefix: "r", uri: RelationshipsNamespace);

        // Matches sheet elements in the SpreadsheetML main namespace that carry an r:id attribute,
        // at any depth.
        var nodes = xmlDoc.DocumentElement.SelectNodes(xpath: "//x:sheet[@r:id]", nsmgr: ns);

        #region Processing files produced by SpreadBuilder

        foreach (XmlNode node in nodes)
        {
          // Finds only a declaration written on the sheet element itself. Example: <sheet
          // xmlns:r="…" r:id="rId1"/> becomes <sheet r:id="rId1"/>, and xmlns:r is added to the
          // root the first time.
          var attr = node.Attributes["xmlns:r"];

          if (attr != null)
          {
            node.Attributes.Remove(node: attr);

            // The removed declaration is moved to the root once, and only if the root lacks one;
            // later sheets just lose their own copy. processed records that the document changed.
            if (!processed && xmlDoc.DocumentElement.Attributes["xmlns:r"] == null) xmlDoc.DocumentElement.Attributes.Append(attr);
            processed = true;
          }
        }

        #endregion

        // The document is serialized again only when a declaration was moved.
        if (processed)
        {
          var outputStream = new MemoryStream();

          var settings = new XmlWriterSettings {Indent = false, NewLineHandling = NewLineHandling.None, };
          var writer = XmlWriter.Create(output: outputStream, settings: settings);
          xmlDoc.Save(w: writer);
          writer.Flush();

          outputStream.Position = 0;

          return outputStream;
        }

        inputStream.Position = 0;
        return inputStream;
      }

      #endregion
    }

    /// <summary>
    /// Rewrites absolute /xl/ targets in .rels files into paths relative to the folder of the part
    /// they describe.
    /// </summary>
    private class RelationshipPatcher : PatchBase
    {
      #region Constructors

      private RelationshipPatcher() { }

      #endregion

      public override void Patch(ZipArchive zip)
      {
        // The names are copied to a list first because PatchEntry deletes and recreates entries,
        // which would disturb enumeration of zip.Entries.
        var filesToProcess = zip.Entries.Select(a => a.FullName).ToList();

        foreach (var fileName in filesToProcess)
        {
          if (!IsRelationFile(input: fileName)) continue;

          PatchEntry(zip: zip, name: fileName);
        }
      }

      public override Stream PatchFileInaternal(string name, Stream inputStream)
      {
        if (!IsRelationFile(input: name)) return inputStream;
        return TransformContent(name: name, inputStream: inputStream);
      }

      /// <summary>
      /// Disposing the StreamReader also closes inputStream. The result is always a new stream,
      /// written by StreamWriter as UTF-8 without a BOM, even when no target matched.
      /// </summary>
      protected override Stream TransformContent(string name, Stream inputStream)
      {
        string xmlContent;
        using (var reader = new StreamReader(stream: inputStream)) xmlContent = reader.ReadToEnd();

        // Example: xl/worksheets/_rels/sheet1.xml.rels has 4 segments, giving depth 2 and 1 after
        // the subtraction, so "/xl/drawings/drawing1.xml" becomes "../drawings/drawing1.xml". For
        // xl/_rels/workbook.xml.rels the result is 0, so "/xl/worksheets/sheet1.xml" becomes
        // "worksheets/sheet1.xml".
        var relativeDepth = GetRelativeDepth(input: name);
        xmlContent = ProcessFile(input: xmlContent, relativeDepth: relativeDepth - 1);

        var outputStream = new MemoryStream();
        var writer = new StreamWriter(stream: outputStream);
        writer.Write(value: xmlContent);
        writer.Flush();

        outputStream.Position = 0;

        return outputStream;
      }

      #region Static readonly fields

      public static readonly IPatchStep Instance = new RelationshipPatcher();

      #endregion

      #region Private static readonly fields

      /// <summary>
      /// TargetRegex matches a Target attribute whose quoted value starts with /xl/, up to the
      /// nearest closing quote. RelationshipRegex needs at least one character before _rels/, so a
      /// root-level _rels/.rels never matches.
      /// </summary>
      private static readonly Regex TargetRegex = new Regex(pattern: "Target\\w*=\\w*\\\"/xl/.+?\\\"", options: RegexOptions.Compiled);
      private static readonly Regex RelationshipRegex = new Regex(pattern: "^.+_rels/.+\\.rels$", options: RegexOptions.Compiled);

      #endregion

      #region Private methods

      private string ProcessFile(string input, int relativeDepth)
      {
        // Every /xl/ inside a matched attribute is replaced, not only the leading one.
        return TargetRegex.Replace(input: input, m => m.Value.Replace(oldValue: "/xl/", newValue: CreateRelativeTag(relativeDepth: relativeDepth)));
      }

      private bool IsRelationFile(string input) { return RelationshipRegex.IsMatch(input: input); }

      /// <summary>
      /// Subtracts the file name and the _rels folder from the segment count.
      /// </summary>
      private int GetRelativeDepth(string input) { return input.Split('/').Length - 2; }

      /// <summary>
      /// A depth of zero or less yields an empty string.
      /// </summary>
      private string CreateRelativeTag(int relativeDepth)
      {
        string relation = "";
        for (var i = 0; i < relativeDepth; i++) relation += "../";
        return relation;
      }

      #endregion
    }

    #endregion
  }
}
