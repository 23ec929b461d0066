/*
 * Rewrites parts inside an Open XML spreadsheet zip package: relationship targets become relative,
 * the content-type list declares the workbook part, and relationship namespace declarations move
 * from sheet elements to the workbook root. GetFixers turns the flag bits in the settings into a
 * fixed sequence of singleton patches: relationships first, then content types, then workbook.
 * Patch runs each patch over a whole archive opened in update mode. PatchFile instead pushes one
 * named part's stream through the same sequence, and each patch receives the stream the previous
 * one returned. Every patch extends TransitionalPartPatch, which owns the read-transform-replace
 * cycle for one zip entry.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class OpenXmlTransitionalPatcher
	{
		public static void Patch(string inputFile, OpenXmlTransitionalPatchSettings settings)
		{
			// A missing file is silently ignored; an existing one is opened read-write because the
			// archive is updated in place.
			if (!File.Exists(inputFile)) return;
			using (FileStream fs = new FileStream(inputFile, FileMode.Open, FileAccess.ReadWrite))
			{
				Patch(fs, settings);
			}
		}

		public static void Patch(Stream stream, OpenXmlTransitionalPatchSettings settings)
		{
			// ZipArchive in Update mode needs a readable, writable and seekable stream, so
			// anything less returns without changes.
			if (!stream.CanRead || !stream.CanWrite || !stream.CanSeek) { return; }
			// leaveOpen is true, so the caller keeps ownership of the stream; the archive writes
			// its changes back when it is disposed at the end of this block.
			using (var package = new ZipArchive(stream, ZipArchiveMode.Update, true))
			{
				foreach (var fixer in GetFixers(settings)) { fixer.Patch(package); }
			}
		}

		internal static Stream PatchFile(string name, Stream inputStream, OpenXmlTransitionalPatchSettings settings)
		{
			// Same capability check as Patch; an unsuitable stream is handed back untouched.
			if (!inputStream.CanRead || !inputStream.CanWrite || !inputStream.CanSeek) { return inputStream; }
			// Each fixer gets the stream returned by the previous one, so the result may be a new
			// MemoryStream rather than inputStream. The cast holds for every fixer GetFixers
			// yields, since all three derive from TransitionalPartPatch.
			foreach (var fixer in GetFixers(settings))
				inputStream = ((IStreamPatch)fixer).PatchFileInaternal(name, inputStream);
			return inputStream;

		}

		/// <summary>
		/// Yields nothing when no flag is set; the order of the checks fixes the order in which
		/// patches run.
		/// </summary>
		private static IEnumerable<IPatch> GetFixers(OpenXmlTransitionalPatchSettings settings)
		{
			if ((settings & OpenXmlTransitionalPatchSettings.PatchRelationships) != 0)
				yield return RelationshipsPatch.Instance;

			if ((settings & OpenXmlTransitionalPatchSettings.PatchContentType) != 0)
				yield return ContentTypesPatch.Instance;

			if ((settings & OpenXmlTransitionalPatchSettings.PatchWorkbook) != 0)
				yield return WorkbookPatch.Instance;
		}


		private interface IPatch
		{
			void Patch(ZipArchive zip);
		}

		private interface IStreamPatch : IPatch
		{
			Stream PatchFileInaternal(string name, Stream inputStream);
		}

		private abstract class TransitionalPartPatch : IStreamPatch
		{
			public abstract void Patch(ZipArchive zip);

			public abstract Stream PatchFileInaternal(string name, Stream inputStream);

			/// <summary>
			/// Replaces entry name with its transformed content; an absent entry is skipped.
			/// </summary>
			protected void PatchZipEntry(ZipArchive zip, string name)
			{
				if (!zip.Entries.Any(e => e.FullName == name)) return;
				var entry = zip.GetEntry(name);

				using (var input = new MemoryStream())
				{
					CopyToMemory(entry, input);
					input.Position = 0;
					// The whole entry is buffered in memory and rewound first, because the entry
					// is deleted and recreated before the data is written back. A null result
					// leaves the entry as it was; any returned stream, even the rewound input
					// itself, is written back as the new entry.
					using (Stream output = TransformPart(name, input))
					{
						if (output != null) { DumpFileFromMemory(zip, name, output); }
					}
				}
			}

			private void CopyToMemory(ZipArchiveEntry inputEntry, Stream outputStream)
			{
				using (Stream inputStream = inputEntry.Open())
				{
					inputStream.CopyTo(outputStream);
				}
			}

			private void DumpFileFromMemory(ZipArchive zip, string name, Stream data)
			{
				// Deleting first keeps a single entry with this name, since CreateEntry would
				// otherwise add a second one alongside it.
				zip.GetEntry(name)?.Delete();

				using (Stream outputStream = zip.CreateEntry(name).Open())
				{
					data.CopyTo(outputStream);
				}
			}

			/// <summary>
			/// The base transform returns null, which PatchZipEntry treats as no change.
			/// </summary>
			protected virtual Stream TransformPart(string name, Stream inputStream) { return null; }
		}

		private class RelationshipsPatch : TransitionalPartPatch
		{
			public static readonly IPatch Instance = new RelationshipsPatch();

			/// <summary>
			/// Matches a Target attribute written as Target="/xl/..." up to the next quote; only
			/// the /xl/ inside each match is rewritten.
			/// </summary>
			private static readonly Regex TargetRegex = new Regex("Target\\w*=\\w*\\\"/xl/.+?\\\"", RegexOptions.Compiled);
			/// <summary>
			/// Matches a path ending in .rels inside a _rels folder with at least one character
			/// before it, so the root _rels/.rels is not patched.
			/// </summary>
			private static readonly Regex RelationshipRegex = new Regex("^.+_rels/.+\\.rels$", RegexOptions.Compiled);
			private const int XlLevel = 1;

			private RelationshipsPatch() { }

			public override void Patch(ZipArchive zip)
			{
				// Names are copied to a list first because PatchZipEntry deletes and recreates
				// entries while the loop runs.
				var files = zip.Entries.Select(entry => entry.FullName).ToList();
				foreach (string file in files)
				{
					if (ShouldPatchFile(file))
						PatchZipEntry(zip, file);
				}
			}

			public override Stream PatchFileInaternal(string name, Stream inputStream)
			{
				if (!ShouldPatchFile(name))
					return inputStream;
				return TransformPart(name, inputStream);
			}

			protected override Stream TransformPart(string name, Stream inputStream)
			{
				string content;
				// Disposing the reader also disposes inputStream.
				using (StreamReader reader = new StreamReader(inputStream))
				{
					content = reader.ReadToEnd();
				}

				// Example: xl/worksheets/_rels/sheet1.xml.rels has 4 segments, depth 2, minus
				// XlLevel gives 1, so "/xl/drawings/d1.xml" becomes "../drawings/d1.xml";
				// xl/_rels/workbook.xml.rels has 3 segments, depth 1, offset 0, so /xl/ is simply
				// dropped.
				int relativeFolderDepth = GetRealativeFolderDepth(name);
				content = ReplaceAbsoluteTargetsWithRelativeTargets(content, relativeFolderDepth - XlLevel);

				// StreamWriter writes UTF-8 without a byte order mark; it is flushed but not
				// disposed so the MemoryStream stays open, rewound for the caller.
				var output = new MemoryStream();
				var writer = new StreamWriter(output);
				writer.Write(content);
				writer.Flush();
				output.Position = 0;

				return output;
			}

			private string ReplaceAbsoluteTargetsWithRelativeTargets(string input, int relativeDepth)
			{
				return TargetRegex.Replace(input, m => m.Value.Replace("/xl/", GetRelativeFolderPath(relativeDepth)));
			}

			private bool ShouldPatchFile(string fileName)
			{
				return RelationshipRegex.IsMatch(fileName);
			}

			private int GetRealativeFolderDepth(string fileName)
			{
				return fileName.Split('/').Length - 2;
			}

			private string GetRelativeFolderPath(int relativeDepth)
			{
				// A depth of zero or less yields an empty string.
				string relativePath = "";
				for (int i = 0; i < relativeDepth; i++)
				{
					relativePath += "../";
				}
				return relativePath;
			}

		}

		private class WorkbookPatch : TransitionalPartPatch
		{
			public static readonly IPatch Instance = new WorkbookPatch();

			private const string WorkbookName = "xl/workbook.xml";

			private const string MainNamespace =
				@"http://schemas.openxmlformats.org/spreadsheetml/2006/main";
			private const string RelationshipsNamespace =
				"http://schemas.openxmlformats.org/officeDocument/2006/relationships";

			private WorkbookPatch() { }

			public override void Patch(ZipArchive zip)
			{
				PatchZipEntry(zip, WorkbookName);
			}

			public override Stream PatchFileInaternal(string name, Stream inputStream)
			{
				return TransformPart(name, inputStream);
			}

			/// <summary>
			/// Moves an xmlns:r declaration off sheet elements that carry r:id onto the workbook
			/// root; returns the rewound input when nothing changed or the XML cannot be parsed.
			/// </summary>
			protected override Stream TransformPart(string name, Stream inputStream)
			{
				var workbookDoc = new XmlDocument();
				try
				{
					// CloseInput is false so that after a parse failure the same stream can be
					// rewound and returned; DTDs are rejected and no external resources are
					// resolved.
					var settings = new XmlReaderSettings()
					{
						DtdProcessing = DtdProcessing.Prohibit,
						XmlResolver = null,
						CloseInput = false
					};
					workbookDoc.Load(XmlReader.Create(inputStream, settings));
				}
				catch (XmlException)
				{
					inputStream.Position = 0;
					return inputStream;
				}
				bool patched = false;

				var manager = new XmlNamespaceManager(workbookDoc.NameTable);
				manager.AddNamespace("x", MainNamespace);
				manager.AddNamespace("r", RelationshipsNamespace);

				foreach (XmlNode sheetNode in workbookDoc.DocumentElement.SelectNodes("//x:sheet[@r:id]", manager))
				{
					XmlAttribute xmlns = sheetNode.Attributes["xmlns:r"];
					if (xmlns != null)
					{
						sheetNode.Attributes.Remove(xmlns);
						// Only the first declaration found is moved to the root, and only if the
						// root has none; later ones are just removed from their sheets.
						if (!patched && workbookDoc.DocumentElement.Attributes["xmlns:r"] == null)
						{
							workbookDoc.DocumentElement.Attributes.Append(xmlns);
						}
						patched = true;
					}
				}

				if (patched)
				{
					MemoryStream output = new MemoryStream();
					var writer = XmlWriter.Create(output, new XmlWriterSettings { Indent = false, NewLineHandling = NewLineHandling.None });
					workbookDoc.Save(writer);
					writer.Flush();
					output.Position = 0;
					return output;
				}

				inputStream.Position = 0;
				return inputStream;
			}
		}

		private class ContentTypesPatch : TransitionalPartPatch
		{
			public static readonly IPatch Instance = new ContentTypesPatch();

			private const string ContentTypesName = "[Content_Types].xml";
			private const string WorkbookName = "/xl/workbook.xml";
			private const string WorkbookContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
			private const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";

			private ContentTypesPatch() { }

			public override void Patch(ZipArchive zip)
			{
				PatchZipEntry(zip, ContentTypesName);
			}

			public override Stream PatchFileInaternal(string name, Stream inputStream)
			{
				if (name != ContentTypesName)
					return inputStream;
				return TransformPart(name, inputStream);
			}

			/// <summary>
			/// Adds an Override giving /xl/workbook.xml the spreadsheet main content type when
			/// [Content_Types].xml has none for that part; otherwise, or on unparsable XML, the
			/// rewound input is returned unchanged.
			/// </summary>
			protected override Stream TransformPart(string name, Stream inputStream)
			{
				var contentTypesDoc = new XmlDocument();
				try
				{
					var settings = new XmlReaderSettings()
					{
						DtdProcessing = DtdProcessing.Prohibit,
						XmlResolver = null,
						CloseInput = false
					};
					contentTypesDoc.Load(XmlReader.Create(inputStream, settings));
				}
				catch (XmlException)
				{
					inputStream.Position = 0;
					return inputStream;
				}
				var manager = new XmlNamespaceManager(contentTypesDoc.NameTable);
				manager.AddNamespace("ns", ContentTypesNamespace);
				// The XPath literal must equal WorkbookName so the check and the inserted PartName
				// agree.
				if (contentTypesDoc.DocumentElement.SelectSingleNode("ns:Override[@PartName='/xl/workbook.xml']", manager) == null)
				{
					var overrideNode = contentTypesDoc.CreateElement("Override", ContentTypesNamespace);
					overrideNode.SetAttribute("PartName", WorkbookName);
					overrideNode.SetAttribute("ContentType", WorkbookContentType);
					contentTypesDoc.DocumentElement.AppendChild(overrideNode);

					MemoryStream output = new MemoryStream();
					var writer = XmlWriter.Create(output, new XmlWriterSettings { Indent = false, NewLineHandling = NewLineHandling.None });
					contentTypesDoc.Save(writer);
					writer.Flush();
					output.Position = 0;
					return output;
				}

				inputStream.Position = 0;
				return inputStream;
			}
		}
	}

}
