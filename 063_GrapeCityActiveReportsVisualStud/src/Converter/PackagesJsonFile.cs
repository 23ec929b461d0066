/*
 * Rewrites a JSON package manifest in place. Modify reads the whole file with an encoding-aware
 * reader and passes the text through ProcessContent. ProcessContent applies a set of regex rules
 * that rename viewer and designer package entries and import paths to brand-prefixed names with
 * the configured suffix and versions. The result is then written back over the same file in the
 * configured encoding. The constructor maps one brand alias onto a fixed brand, which also turns
 * on extra rules for names still carrying the alias.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GrapeCity.ActiveReports.VisualStudio.Tools;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public class PackagesJsonFile : IConvertableProjectItem
	{
		private readonly string _fileName;
		private readonly string _projectName;
		private readonly string _projectFilePath;
		private readonly string _projectKind;
		private readonly Encoding _encodingToWrite;
		private readonly string _packageSuffix;
		private string _viewerVersion;
		private string _designerVersion;
		private string _brand;

		public PackagesJsonFile(string fileName, string projectName, string projectFilePath, string projectKind,
			Encoding encodingToWrite, string packageSuffix, string viewerVersion, string designerVersion, string brand)
		{
			_fileName = fileName;
			_projectName = projectName;
			_projectFilePath = projectFilePath;
			_projectKind = projectKind;
			_encodingToWrite = encodingToWrite;
			_packageSuffix = packageSuffix;
			_viewerVersion = viewerVersion;
			_designerVersion = designerVersion;
			_brand = brand;

			// After this mapping, ProcessContent only ever sees the fixed brand for this alias, so
			// the alias-specific rules further down apply to it.
			if (string.Equals(_brand,"velrovex", StringComparison.OrdinalIgnoreCase))
			{
				_brand = "grapecity-software";
			}
		}

		public void Dispose()
		{

		}

		public string GetDisplayName()
		{
			return _fileName;
		}

		public bool CanBeSkipped => false;

		public string ProjectName => _projectName;

		public string ProjectFilePath => _projectFilePath;

		public string ProjectKind => _projectKind;

		public string MainFile => _fileName;

		public IList<string> ChildFiles => Array.Empty<string>();

		/// <summary>
		/// The file is read and transformed completely before it is reopened with FileMode.Create,
		/// which truncates it; writing while still reading would lose content. The method returns
		/// true, and I/O failures surface as exceptions.
		/// </summary>
		public bool Modify(IConversionContext context, CancellationToken ct = default)
		{
			string buffer;
			using (var fileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var reader = CreateStreamReader(fileStream))
			{
				buffer = reader.ReadToEnd();
				buffer = ProcessContent(buffer);
			}

			using (var fileStream = new FileStream(_fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
			using (var writer = new StreamWriter(fileStream, _encodingToWrite))
			{
				writer.Write(buffer);
			}

			return true;
		}

		/// <summary>
		/// With a byte order mark, the reader detects the encoding from the mark. Every other file
		/// is read as UTF-8 without a byte order mark.
		/// </summary>
		private static StreamReader CreateStreamReader(Stream file)
		{
			if (EncodingHelper.IsFileBOMExist(file))
				return new StreamReader(file, Encoding.UTF8, true);
			if (EncodingHelper.IsUTF8Encoding(file))
				return new StreamReader(file, new UTF8Encoding(false), false);
			return new StreamReader(file, new UTF8Encoding(false), false);
		}

		private string ProcessContent(string content)
		{
			var buffer = content;
			// Dots become hyphens. For example, a suffix of ".x" gives "-x", so the viewer package
			// becomes activereportsnet-viewer-x.
			var packageSuffix = _packageSuffix.Replace(".", "-");
			var brand = _brand;

			// Each key is a pattern and each value is its replacement. The first two rules match a
			// quoted viewer or designer dependency line up to its newline and rewrite it as name
			// and version. The next two rewrite path prefixes ending in a slash. The last two
			// re-pin entries that already use the brand to the current versions.
			Dictionary<string, string> regexToReplace = new Dictionary<string, string>
			{
				{"(\"@grapecity+[\\/]+ar-viewer+.{0,}[,]{0,}\n)","\"@"+brand+"/activereportsnet-viewer"+packageSuffix+"\": \"" + _viewerVersion + "\"" },
				{"(\"@grapecity+[\\/]+ar-designer+.{0,}[,]{0,}\n)","\"@"+brand+"/activereportsnet-designer"+packageSuffix+"\": \"" + _designerVersion + "\"" },
				{"(@grapecity+[\\/]+ar-viewer"+packageSuffix+"+[\\/])","@"+brand+"/activereportsnet-viewer"+packageSuffix+"/" },
				{"(@grapecity+[\\/]+ar-designer"+packageSuffix+"+[\\/])","@"+brand+"/activereportsnet-designer"+packageSuffix+"/" },
				{"(\"@"+brand+"+[\\/]+activereportsnet-viewer+.{0,}[,]{0,}\n)","\"@"+brand+"/activereportsnet-viewer"+packageSuffix+"\": \"" + _viewerVersion + "\""},
				{"(\"@"+brand+"+[\\/]+activereportsnet-designer+.{0,}[,]{0,}\n)","\"@"+brand+"/activereportsnet-designer"+packageSuffix+"\": \"" + _designerVersion + "\""}
			};

			// This branch also runs when the alias was passed in, because the constructor has
			// already replaced it with this brand.
			if (string.Equals(_brand, "grapecity-software", StringComparison.OrdinalIgnoreCase))
			{
				var velrovex = "velrovex";
				regexToReplace.Add("(\"@" + velrovex + "+[\\/]+activereportsnet-viewer+.{0,}[,]{0,}\n)","\"@"+brand+"/activereportsnet-viewer"+packageSuffix+"\": \"" + _viewerVersion + "\"");
				regexToReplace.Add("(\"@" + velrovex + "+[\\/]+activereportsnet-designer+.{0,}[,]{0,}\n)","\"@"+brand+"/activereportsnet-designer"+packageSuffix+"\": \"" + _designerVersion + "\"");
				regexToReplace.Add("(@"+velrovex+"+[\\/]+activereportsnet-viewer"+packageSuffix+"+[\\/])","@"+brand+"/activereportsnet-viewer"+packageSuffix+"/" );
				regexToReplace.Add("(@"+velrovex+"+[\\/]+activereportsnet-designer"+packageSuffix+"+[\\/])","@"+brand+"/activereportsnet-designer"+packageSuffix+"/" );
			}

			foreach (var item in regexToReplace)
			{
				Regex regex = new Regex(item.Key);
				// Regex.Matches scans the string held at the time of the call, so reassigning
				// buffer below does not disturb it. string.Replace rewrites every occurrence of
				// the matched text, so identical lines are all handled by the first match.
				foreach (Match match in regex.Matches(buffer))
				{
					string matchValueTemp = match.Value;
					// Worked example: "@grapecity/ar-viewer": "1.0",\r\n is matched whole, because
					// . also matches \r. Trimming leaves the entry without ",\r\n". That tail is
					// appended after the new "name": "version" text, so the list comma and the
					// line ending survive. Path matches end in "/" and lose nothing here.
					string matchValueWithoutTokens = matchValueTemp.TrimEnd(new char[] { ',', ' ', '\r', '\n' });

					string replacementValue = item.Value + match.Value.Substring(matchValueWithoutTokens.Length);
					buffer = buffer.Replace(match.Value, replacementValue);
				}
			}
			return buffer;
		}
	}
}
