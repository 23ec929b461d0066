/*
 * Rewrites clr-namespace mappings in XAML files so their assembly names pass through a supplied
 * mapper and the old namespace prefix becomes the new one. TryCreate builds an item only for a
 * .xaml file whose content would actually change, which NeedUpdate finds by running ProcessContent
 * once. Modify then reads the file again, processes it and overwrites it using the write encoding.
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
	public class XamlFile : IConvertableProjectItem
	{
		private readonly string _filePath;
		private readonly string _projectName;
		private readonly string _projectFilePath;
		private readonly string _projectKind;
		private readonly IList<string> _childFiles;
		private readonly Encoding _encodingToWrite;
		private readonly Func<string, string> _assemblyMapper;

		public const string OldNamespace = "CalroRenamics.ActiveReports";
		public const string NewNamespace = "GrapeCity.ActiveReports";

		public static XamlFile TryCreate(string filePath, string projectName, string projectFilePath, string projectKind, IList<string> childFiles, Encoding encodingToWrite, Func<string, string> assemblyMapper)
		{
			// The extension check ignores case, so .XAML also qualifies.
			if (!filePath.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
				return null;

			if (!NeedUpdate(filePath, assemblyMapper))
				return null;

			return new XamlFile(filePath, projectName, projectFilePath, projectKind, childFiles, encodingToWrite, assemblyMapper);
		}

		public XamlFile(string filePath, string projectName, string projectFilePath, string projectKind, IList<string> childFiles, Encoding encodingToWrite, Func<string, string> assemblyMapper)
		{
			_filePath = filePath;
			_projectName = projectName;
			_projectFilePath = projectFilePath;
			_projectKind = projectKind;
			_childFiles = childFiles;
			_encodingToWrite = encodingToWrite;
			_assemblyMapper = assemblyMapper;
		}

		public void Dispose()
		{
		}

		public string GetDisplayName() => _filePath;

		#region IConvertableProjectItem Members
		/// <summary>
		/// XAML items are processed in every mode.
		/// </summary>
		public bool CanBeSkipped => false;

		public string ProjectName => _projectName;

		public string ProjectFilePath => _projectFilePath;

		public string ProjectKind => _projectKind;

		public string MainFile => _filePath;

		public IList<string> ChildFiles => _childFiles;

		/// <summary>
		/// Re-reads the file instead of reusing the text from NeedUpdate, then truncates it with
		/// FileMode.Create before writing with the write encoding; always returns true.
		/// </summary>
		public bool Modify(IConversionContext context, CancellationToken ct = new CancellationToken())
		{
			string content;
			using (var file = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (var reader = CreateStreamReader(file))
				{
					content = reader.ReadToEnd();
				}
			}

			content = ProcessContent(content, _assemblyMapper);
			using (var file = new FileStream(_filePath, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				using (var writer = new StreamWriter(file, _encodingToWrite))
				{
					writer.Write(content);
				}
			}
			return true;
		}

		public override string ToString() => _filePath;

		/// <summary>
		/// Each match is rewritten on its own text, then that exact text is replaced everywhere in
		/// the content, so repeated mappings are updated together. For example,
		/// clr-namespace:CalroRenamics.ActiveReports.Viewer;assembly=Old" with a mapper returning
		/// New becomes clr-namespace:GrapeCity.ActiveReports.Viewer;assembly=New". The namespace
		/// swap covers the whole match, assembly name included. Matches with an empty namespace or
		/// assembly, or a null or empty mapper result, stay unchanged.
		/// </summary>
		public static string ProcessContent(string content, Func<string, string> assemblyMapper)
		{
			// The assembly name must end right before a double quote, e.g.
			// clr-namespace:CalroRenamics.ActiveReports;assembly=Old" matches, while a value ending
			// in a single quote does not.
			var regex = new Regex(@"clr-namespace:(?<namespace>[A-Za-z0-9_\.]*?);assembly=(?<assembly>[A-Za-z0-9_\.]*?)(?:"")");
			foreach(Match match in regex.Matches(content))
			{
				if(match.Success && !string.IsNullOrEmpty(match.Result("${namespace}")))
				{

					var originalAssemblyName = match.Result("${assembly}");
					if(!string.IsNullOrEmpty(originalAssemblyName))
					{
						var outputAssemblyName = assemblyMapper.Invoke(originalAssemblyName);
						if (!string.IsNullOrEmpty(outputAssemblyName))
						{
							var original = match.ToString();
							var result = original.Replace("ssembly="+originalAssemblyName, "ssembly="+outputAssemblyName).Replace(XamlFile.OldNamespace, XamlFile.NewNamespace);
							content = content.Replace(original, result);
						}
					}
				}
			}
			return content;
		}

		/// <summary>
		/// Compares the file with its processed form; identical text makes TryCreate return null.
		/// </summary>
		private static bool NeedUpdate(string filePath, Func<string, string> assemblyMapper)
		{
			string fileContent;
			using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (var reader = CreateStreamReader(file))
				{
					fileContent = reader.ReadToEnd();
				}
			}
			var convertedContent = ProcessContent(fileContent, assemblyMapper);
			return fileContent != convertedContent;
		}

		/// <summary>
		/// A file with a BOM is read as UTF-8 with BOM detection; any other file is read as UTF-8
		/// with detection off.
		/// </summary>
		private static StreamReader CreateStreamReader(Stream file)
		{
			if (EncodingHelper.IsFileBOMExist(file))
			{
				return new StreamReader(file, Encoding.UTF8, true);
			}

			EncodingHelper.IsUTF8Encoding(file);

			return new StreamReader(file, new UTF8Encoding(false), false);
		}
		#endregion
	}
}
