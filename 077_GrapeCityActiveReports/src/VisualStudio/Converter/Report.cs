/*
 * Converts report project items in a Visual Studio project, through the EnvDTE automation model,
 * to the current report format. Static helpers decide whether an item needs converting by checking
 * a file's code model for known base class names, scanning source text for image data or implicit
 * assignments, and reading child .resx files. An instance made by CreateReport for a C# or VB
 * project holds the layout item and its code-behind item. Modify closes open editors and runs
 * ModifyImpl, which rewrites a code-based report in place, updates a layout file through a
 * designer host, or replaces the layout file with generated code. Language-specific code
 * generation comes from the abstract members that the subclasses implement, and every DTE call
 * must run on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.General;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio.Shell;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// One convertible report item; _rpxItem, _rpxFileName, _codeItem and _codeFileName change
	/// while ModifyImpl runs, because ReplaceRpxReport swaps the main item for the generated code
	/// file.
	/// </summary>
	public abstract class Report : IConvertableProjectItem, IDisposable
	{
		/// <summary>
		/// Compiled only when the NUNIT symbol is defined; otherwise the calls are removed from the
		/// build.
		/// </summary>
		[Conditional("NUNIT")]
		static void Log(string message)
		{
			Console.WriteLine(message);
		}

		/// <summary>
		/// Only the first .resx child decides the result: it is true when any data element's type
		/// or any assembly alias contains the report library namespace. Items without children,
		/// without a .resx child, or with an empty document give false.
		/// </summary>
		internal static bool ContainsResourceToConvert(ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (projectItem.ProjectItems == null)
			{
				return false;
			}
			foreach (ProjectItem subItem in projectItem.ProjectItems)
			{
				string fileName = subItem.FileNames[0];
				if (fileName.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase))
				{
					var doc = new XmlDocument();
					using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					using (var reader = ARReportConverter.CreateStreamReader(fs))
						doc.Load(reader);
					var docElement = doc.DocumentElement;
					if (docElement == null)
					{
						return false;
					}
					return docElement.SelectSingleNode("//data[contains(@type,'GrapeCity.ActiveReports')]") != null ||
						docElement.SelectSingleNode("//assembly[contains(@alias,'GrapeCity.ActiveReports')]") != null;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns at the first class or namespace element in the file, so later top-level elements
		/// are not examined; other kinds such as using directives are passed over. A namespace
		/// counts when any of its direct children matches the Ar7 name list.
		/// </summary>
		internal static bool IsCodeBased(ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (projectItem == null)
			{
				return false;
			}
			if (!HasCodeModel(projectItem))
			{
				return false;
			}
			foreach (CodeElement element in projectItem.FileCodeModel.CodeElements)
			{
				switch (element.Kind)
				{
					case vsCMElement.vsCMElementClass:
						return ContainsReportNameToConvert(element as CodeClass2, true, CodeProcessor.Ar7ClassNamesNeedConvert);
					case vsCMElement.vsCMElementNamespace:
						return element.Children.Cast<CodeElement>().Any(x =>
							ContainsReportNameToConvert(x as CodeClass2, true, CodeProcessor.Ar7ClassNamesNeedConvert));
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike IsCodeBased, this keeps going through every top-level class and each namespace's
		/// direct children until one of them needs converting.
		/// </summary>
		internal static bool ContainsReportToConvert(ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (!HasCodeModel(projectItem))
			{
				return false;
			}
			foreach (CodeElement element in projectItem.FileCodeModel.CodeElements)
			{
				switch (element.Kind)
				{
					case vsCMElement.vsCMElementClass:
						if (ContainsReportToConvert(element as CodeClass2))
						{
							return true;
						}
						break;
					case vsCMElement.vsCMElementNamespace:
						foreach (CodeElement child in element.Children)
						{
							if (ContainsReportToConvert(child as CodeClass2))
							{
								return true;
							}
						}
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// A class needs converting when it matches either name list, holds a corner-radius
		/// implicit assignment, or has "ImageData" anywhere in its source files.
		/// </summary>
		static bool ContainsReportToConvert(CodeClass2 codeClass)
		{
			if (codeClass == null)
			{
				return false;
			}
			if (ContainsReportNameToConvert(codeClass, true, CodeProcessor.ArClassNamesNeedConvert))
			{
				return true;
			}
			if (ContainsReportNameToConvert(codeClass, true, CodeProcessor.Ar7ClassNamesNeedConvert) ||
				ContainsReportImplicitAssignments(codeClass) || ContainsImageData(codeClass))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Compares each base name against names; with checkBaseClass true it also looks one level
		/// into each base class and each nested class, passing false so it goes no deeper. Example:
		/// class A : B, where B derives from X and X is in names; A's base B does not match, the
		/// call into B with false finds X and returns true.
		/// </summary>
		static bool ContainsReportNameToConvert(CodeClass2 codeClass, bool checkBaseClass, string[] names)
		{
			if (codeClass == null)
			{
				return false;
			}
			ThreadHelper.ThrowIfNotOnUIThread();
			foreach (CodeElement codeBase in codeClass.Bases)
			{
				if (IsReportClassName(codeBase.Name, names))
				{
					return true;
				}
				if (checkBaseClass && ContainsReportNameToConvert(codeBase as CodeClass2, false, names))
				{
					return true;
				}
			}
			if (checkBaseClass)
			{
				foreach (CodeElement child in codeClass.Children)
				{
					if (ContainsReportNameToConvert(child as CodeClass2, false, names))
					{
						return true;
					}
				}
			}
			// Reading ProjectItem can throw for classes outside the solution, so any failure here
			// ends with false.
			ProjectItem item = null;
			try
			{
				item = codeClass.ProjectItem;
			}
			catch (Exception)
			{
				return false;
			}
			if (item != null)
			{
				try
				{
					// When the containing project's kind equals this identifier, the class source
					// is scanned for an Inherits line; COM, security and IO errors are ignored,
					// and the result is then false.
					if (item.ContainingProject.Kind == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}" &&
						ContainsReportToConvertVbWorkaround(codeClass))
					{
						return true;
					}
				}
				catch (System.Runtime.InteropServices.COMException)
				{
				}
				catch (System.Security.SecurityException)
				{
				}
				catch (System.IO.IOException)
				{
				}
			}
			return false;
		}

		/// <summary>
		/// Partial classes can span several files, so each part with a project item is read; the
		/// text match is a plain substring, so a match inside a comment or string also counts.
		/// Files that throw IOException are skipped.
		/// </summary>
		static bool ContainsImageData(CodeClass2 codeClass)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			foreach (var part in from p in codeClass.Parts.OfType<CodeElement>() where p.ProjectItem != null select p)
			{
				var file = part.ProjectItem.FileNames[0];
				string data;
				try 
				{
					data = File.ReadAllText(file, ARReportConverter.GetEncodingForFile(file)); 
				}
				catch (System.IO.IOException) 
				{
					continue;
				}
				if (data.Contains("ImageData"))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same walk over the class parts as ContainsImageData, but true when any regex key from
		/// the corner-radius table matches the file text.
		/// </summary>
		static bool ContainsReportImplicitAssignments(CodeClass2 codeClass)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			foreach (var part in from p in codeClass.Parts.OfType<CodeElement>() where p.ProjectItem != null select p)
			{
				var file = part.ProjectItem.FileNames[0];
				string data;
				try 
				{
					data = File.ReadAllText(file, ARReportConverter.GetEncodingForFile(file)); 
				}
				catch (System.IO.IOException) 
				{ 
					continue;
				}
				foreach (var entry in ScriptUpdater.RegexToMatchCornersRadiusImplicitAssignment)
					if (entry.Key.Matches(data).Count > 0)  
						return true;
			}
			return false;
		}

		static bool ContainsReportToConvertVbWorkaround(CodeClass2 codeClass)
		{
			// Joins the old class names into one alternation with dots escaped, for example names
			// "A.B" and "C" give \bInherits\s+(A\.B|C).
			var regex = new Regex(@"\bInherits\s+(" + string.Join("|", CodeProcessor.ArClassNamesNeedConvert).Replace(".", "\\.") + @")");
			ThreadHelper.ThrowIfNotOnUIThread();
			foreach (var part in from p in codeClass.Parts.OfType<CodeElement>() where p.ProjectItem != null select p)
			{
				var file = part.ProjectItem.FileNames[0];
				string[] text;
				try 
				{
					text = File.ReadAllLines(file, ARReportConverter.GetEncodingForFile(file));
				} 
				catch (System.IO.IOException)
				{
					continue;
				}
				var startLine = part.StartPoint.Line;
				var endLine = part.EndPoint.Line;
				// Only lines inside the part's start and end range are tested; the bound on
				// text.Length stops the loop when that range runs past the end of the file.
				for (var line = startLine; line <= endLine && line < text.Length; line++)
				{
					if (regex.Matches(text[line]).Count > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Calls func up to times times; a COMException is swallowed, then the thread sleeps 150 ms
		/// and pumps Windows messages before the next attempt. Other exceptions propagate. With
		/// times = 2 there are at most two calls and about 300 ms of waiting, and default(T) (false
		/// for bool) is returned if both fail.
		/// </summary>
		static T WithRetries<T>(int times, Func<T> func)
		{
			for (var i = 0; i < times; i++)
			{
				try
				{
					return func();
				}
				catch (System.Runtime.InteropServices.COMException)
				{
				}
				System.Threading.Thread.Sleep(150);
				System.Windows.Forms.Application.DoEvents();
			}
			return default(T);
		}

		/// <summary>
		/// A null item gives false; reading FileCodeModel is retried twice because it can raise COM
		/// errors while the environment is busy.
		/// </summary>
		static bool HasCodeModel(ProjectItem projectItem)
		{
			if (projectItem == null)
			{
				return false;
			}
			return WithRetries(2, () =>
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				return projectItem.FileCodeModel != null;
			});
		}
		readonly Project _project;
		readonly Encoding _encodingToWrite;

		/// <summary>
		/// When true, the layout file is removed and replaced by a generated code file instead of
		/// being updated in place.
		/// </summary>
		bool _replaceRpxReports;
		/// <summary>
		/// Main item of the report; after ReplaceRpxReport it points to the newly added code file.
		/// </summary>
		ProjectItem _rpxItem;
		string _rpxFileName;
		/// <summary>
		/// Code-behind item; set to null once ReplaceRpxReport deletes it.
		/// </summary>
		ProjectItem _codeItem;
		string _codeFileName;
		readonly ServiceContainer _serviceContainer;
		readonly IUIService _uiService;
		readonly bool _vsWebProject;

		/// <summary>
		/// Case-insensitive comparison in the current culture; an empty names array gives false.
		/// </summary>
		static bool IsReportClassName(string className, string[] names)
		{
			foreach (string name in names)
			{
				if (name.Equals(className, StringComparison.CurrentCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Order matters: function bodies are rewritten with the AR3 regexes, the code processor
		/// runs on the main file, then each child .resx is converted while other children go
		/// through the code processor. Picture assignments in code are rewritten last, because
		/// replacedTypes is filled only while the .resx files are converted.
		/// </summary>
		void ModifyCodeBasedReport(CodeProcessor codeProcessor, ProcessingMode processingMode)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			// Without a code model there is nothing to rewrite, so the item is left unchanged.
			if (_rpxItem.FileCodeModel == null)
			{
				return;
			}
			string codeAlias = codeProcessor.GetAssemblyAlias(_rpxItem);
			foreach (CodeElement codeElement in _rpxItem.FileCodeModel.CodeElements)
			{
				ModifyCodeElement(codeElement, codeAlias, ScriptUpdater.RegexToMatchAR3);
			}
			codeProcessor.ModifyCode(_rpxItem, processingMode);
			if (_rpxItem.ProjectItems != null)
			{
				var replacedTypes = new Dictionary<string, string>();
				foreach (ProjectItem item in _rpxItem.ProjectItems)
				{
					var fileName = item.FileNames[0];
					if (fileName.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase))
					{
						ConvertResxFile(fileName, _encodingToWrite, replacedTypes);
					}
					else
					{
						codeProcessor.ModifyCode(item, processingMode);
					}
				}
				if (replacedTypes.Count > 0)
				{
					ReplacePictureImageDataInCode(codeAlias, replacedTypes);
				}
			}
		}

		/// <summary>
		/// Visits the children of each top-level node, that is, the elements directly under the
		/// root; deeper nodes are not passed to ConvertResxElement. The file is written back to the
		/// same path in outEncoding.
		/// </summary>
		internal static void ConvertResxFile(string filePath, Encoding outEncoding, Dictionary<string, string> replacedPictureProperties)
		{
			var doc = new XmlDocument();
			// Shared across all elements, so a prefix found on one element also renames attributes
			// on the elements visited after it.
			var badXmlPrefixes = new HashSet<string>();
			using (var fileHandle = File.OpenRead(filePath))
			using (var reader = ARReportConverter.CreateStreamReader(fileHandle))
				doc.Load(reader);
			foreach (XmlNode topLevelElement in doc.ChildNodes)
			{
				foreach (XmlNode element in topLevelElement.ChildNodes)
				{
					ConvertResxElement(doc, element, replacedPictureProperties, badXmlPrefixes);
				}
			}
			XmlWriterSettings xmlSettings = new XmlWriterSettings { Encoding = outEncoding };
			using (var xmlWriter = XmlHelper.CreateXmlWriter(filePath, xmlSettings))
			{
				doc.Save(xmlWriter);
			}
		}

		static void ConvertResxElement(XmlDocument doc, XmlNode element, Dictionary<string, string> replacedPictureProperties, HashSet<string> badXmlPrefixes)
		{
			// remove empty xml prefixes that lead to assembly load failure
			if (element.Attributes != null)
			{
				// Finds an attribute whose value is the XML namespace URI. If it is declared as
				// xmlns:p, then p is recorded and the declaration removed, and attributes using a
				// recorded prefix get the prefix xml. Example: xmlns:x="…/namespace" with
				// x:space="preserve" becomes xml:space="preserve".
				var definedXmlPrefix =
					element.Attributes.Cast<XmlAttribute>()
						.FirstOrDefault(attr => attr.Value == "http://www.w3.org/XML/1998/namespace");
				if (definedXmlPrefix != null && definedXmlPrefix.Prefix == "xmlns")
				{
					badXmlPrefixes.Add(definedXmlPrefix.LocalName);
					element.Attributes.Remove(definedXmlPrefix);
				}
				element.Attributes.Cast<XmlAttribute>().Where(x => badXmlPrefixes.Contains(x.Prefix)).ToList().ForEach(x => x.Prefix = "xml");
			}
			if (element.Name == "data" && element.Attributes != null && element.Attributes["name"] != null
				&& element.Attributes["name"].Value == "$this.Script")
			{
				// The report script stored in the resources is brought up to date the same way as
				// a layout file's script in UpdateRpx.
				element.InnerText = ScriptUpdater.UpdateScript(element.InnerText);
			}
			
			// pictures
			if (element.Name == "data" && element.Attributes != null && element.Attributes["name"] != null
				&& element.Attributes["name"].Value != null && element.Attributes["name"].Value.EndsWith(".ImageData"))
			{
				// Records the rename for the later code rewrite, for example "picture1.ImageData"
				// maps to "picture1.ImageBase64String".
				var oldResx = element.Attributes["name"].Value;
				ReplacePictureImageDataInResx(element, doc, oldResx);
				replacedPictureProperties[oldResx] = oldResx.Replace(".ImageData", ".ImageBase64String");
			}
			if (element.Name == "data" && element.Attributes != null && element.Attributes["name"] != null
				&& element.Attributes["name"].Value != null && element.Attributes["name"].Value.EndsWith(".ImageBytes"))
			{
				// Same as for ImageData, for properties stored as raw bytes.
				var oldResx = element.Attributes["name"].Value;
				ReplacePictureImageBytesInResx(element, doc, oldResx);
				replacedPictureProperties[oldResx] = oldResx.Replace(".ImageBytes", ".ImageBase64String");
			}

			if (element.Name == "data" && element.Attributes != null && element.Attributes["name"] != null              
				&& element.Attributes["name"].Value != null && element.Attributes["name"].Value.EndsWith(".RTF"))
			{
				// RTF text can hold control characters that XML rejects on load, so they are
				// removed before saving.
				element.InnerText = StripInvalidXMLCharacters(element.InnerText);
			}

			if (element.Name == "assembly" && element.Attributes != null && element.Attributes["alias"] != null)
			{
				// Maps the alias to the new assembly and sets name to its full name when it loads
				// from the global assembly cache, otherwise to the alias itself; a missing name
				// attribute is created first.
				element.Attributes["alias"].Value = ConvertProjectTask.MapAssembly(element.Attributes["alias"].Value);
				if (element.Attributes["name"] == null)
				{
					element.Attributes.Append(doc.CreateAttribute("name"));
				}
				element.Attributes["name"].Value = GetFullName(element.Attributes["alias"].Value);
			}
			if (element.Name == "data" && element.Attributes != null && element.Attributes["type"] != null)
			{
				// Only a type value with exactly one comma is rewritten: "T, OldAsm" becomes "T, "
				// plus the mapped assembly. Values with version or culture parts have more commas
				// and stay unchanged.
				var typeAttribute = element.Attributes["type"].Value.Split(',');
				if (typeAttribute.Length == 2)
				{
					var assembly = ConvertProjectTask.MapAssembly(typeAttribute[1].Trim());
					element.Attributes["type"].Value = typeAttribute[0].Trim() + ", " + assembly;
				}
			}
		}

		/// <summary>
		/// fixes System.Xml.XmlException: '', hexadecimal value 0x1C, is an invalid character
		/// </summary>
		/// <param name="s">string to cleanse</param>
		/// <returns>cleansed string</returns>
		static string StripInvalidXMLCharacters(string s)
		{
			// Null and empty input both give an empty string.
			if ((string.IsNullOrEmpty(s)))
			{
				return string.Empty;
			}
			else
			{
				// Characters are only ever dropped, so the output fits within the input length
				// used as both capacity and maximum capacity.
				StringBuilder sbOut = new StringBuilder(s.Length, s.Length);

				foreach (char c in s.ToCharArray())
				{
					// According to the XML spec, Text cannot have character values in the ranges x00 to x1F, excluding x09, x0A, & x0D.
					if (c == '\t' || c == '\n' || c == '\r' ||
										(c >= ' ' && c <= '\ud7ff') ||
										(c >= '\ue000' && c <= '\ufffd') ||
										(c >= 0x10000 && c <= 0x10ffff))
					{
						sbOut.Append(c);
					}
				}
				
				return sbOut.ToString();
			}
		}

		/// <summary>
		/// Whitespace is stripped before Base64 decoding, and the payload is deserialized as a
		/// MemoryStream. Any failure, including a type rejected by the binder, yields five zero
		/// bytes, so the new value is an empty string.
		/// </summary>
		static void ReplacePictureImageDataInResx(XmlNode elem, XmlDocument doc, string oldName)
		{
			var imageDataString = elem.FirstChild.InnerText.Replace(" ", string.Empty)
				.Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
			MemoryStream dataBytes;
			try
			{
				dataBytes = (MemoryStream)new BinaryFormatter { Binder = new MemoryStreamOnlyBinder() }.Deserialize(
					new MemoryStream(Convert.FromBase64String(imageDataString)));
			}
			catch
			{
				dataBytes = new System.IO.MemoryStream();
				for (var i = 0; i < 5; i++)
				{
					dataBytes.WriteByte(0);
				}
			}

			// clear node attributes
			foreach (XmlAttribute oldAttribute in elem.Attributes.Cast<XmlAttribute>().ToList())
			{
				elem.Attributes.Remove(oldAttribute);
			}

			var newNameAttr = doc.CreateAttribute("name");
			newNameAttr.Value = oldName.Replace(".ImageData", ".ImageBase64String");
			elem.Attributes.Append(newNameAttr);
			// The first five bytes of the stream are dropped: a 105-byte stream gives Base64 of
			// the remaining 100 bytes.
			elem.FirstChild.InnerText = Convert.ToBase64String(dataBytes.ToArray(), 5, (int)dataBytes.Length - 5);
		}

		/// <summary>
		/// Binds only MemoryStream; any other type name throws SerializationException, which the
		/// caller catches and replaces with the empty fallback.
		/// </summary>
		sealed class MemoryStreamOnlyBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(MemoryStream).FullName)
				{
					return typeof(MemoryStream);
				}
				throw new SerializationException("Unexpected type in image data: " + typeName);
			}
		}

		/// <summary>
		/// The raw bytes are decoded and re-encoded as compact Base64; invalid input becomes an
		/// empty value. Attributes are reset the same way as for ImageData.
		/// </summary>
		static void ReplacePictureImageBytesInResx(XmlNode elem, XmlDocument doc, string oldName)
		{
			var imageDataString = elem.FirstChild.InnerText.Replace(" ", string.Empty)
				.Replace("\t", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
			byte[] dataBytes;
			try
			{
				dataBytes = Convert.FromBase64String(imageDataString);
			}
			catch
			{
				dataBytes = new byte[0];
			}

			// clear node attributes
			foreach (XmlAttribute oldAttribute in elem.Attributes.Cast<XmlAttribute>().ToList())
			{
				elem.Attributes.Remove(oldAttribute);
			}

			var newNameAttr = doc.CreateAttribute("name");
			newNameAttr.Value = oldName.Replace(".ImageBytes", ".ImageBase64String");
			elem.Attributes.Append(newNameAttr);
			elem.FirstChild.InnerText = Convert.ToBase64String(dataBytes, 0, dataBytes.Length);
		}

		/// <summary>
		/// For each renamed property, four patterns are built: C# with a Stream cast, C# with a
		/// byte array cast, VB CType to Stream, and VB CType to Byte(). Example:
		/// this.picture1.ImageData =
		/// ((System.IO.Stream)(resources.GetObject("picture1.ImageData"))); becomes
		/// this.picture1.ImageBase64String = resources.GetString("picture1.ImageBase64String");
		/// </summary>
		void ReplacePictureImageDataInCode(string codeAlias, IDictionary<string, string> replacedPictureProperties)
		{
			var regexToMatch = new Dictionary<Regex, string>();
			
			foreach (var resxPair in replacedPictureProperties)
			{
				var regex = new Regex(@"this." + resxPair.Key + @"(\s*)(=)(\s*)(\()(\(*)(System.IO.Stream)(\))(\)*)(\(*)(resources.GetObject)(\()(\"")" + resxPair.Key + @"(\"")(\))(\)*)(\;)",
					RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
				regexToMatch.Add(regex, "this." + resxPair.Value + " = resources.GetString(\"" + resxPair.Value + "\");");

				var regex2 = new Regex(@"this." + resxPair.Key + @"(\s*)(=)(\s*)(\()(\(*)((System.)*Byte\[\])(\))(\)*)(\(*)(resources.GetObject)(\()(\"")" + resxPair.Key + @"(\"")(\))(\)*)(\;)",
					RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
				regexToMatch.Add(regex2, "this." + resxPair.Value + " = resources.GetString(\"" + resxPair.Value + "\");");

				var regex3 = new Regex(@"Me." + resxPair.Key + @"(\s*)(=)(\s*)(\(*)(CType)(\()(resources.GetObject)(\()(\"")" + resxPair.Key + @"(\"")(\))(\s*)(\,)(\s*)(System.IO.Stream)(\))(\)*)",
					RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
				regexToMatch.Add(regex3, "Me." + resxPair.Value + " = resources.GetString(\"" + resxPair.Value + "\")");

				var regex4 = new Regex(@"Me." + resxPair.Key + @"(\s*)(=)(\s*)(\(*)(CType)(\()(resources.GetObject)(\()(\"")" + resxPair.Key + @"(\"")(\))(\s*)(\,)(\s*)((System.)*Byte\(\))(\))(\)*)",
					RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
				regexToMatch.Add(regex4, "Me." + resxPair.Value + " = resources.GetString(\"" + resxPair.Value + "\")");
			}

			ThreadHelper.ThrowIfNotOnUIThread();
			// Children such as the designer file are rewritten first, then the main item itself.
			foreach (ProjectItem item in _rpxItem.ProjectItems)
			{
				ReplacePictureImageDataInCodeItem(item, codeAlias, regexToMatch);
			}
			ReplacePictureImageDataInCodeItem(_rpxItem, codeAlias, regexToMatch);
		}

		/// <summary>
		/// Items without a code model are skipped; otherwise every function inside the file's
		/// classes and namespaces is rewritten.
		/// </summary>
		void ReplacePictureImageDataInCodeItem(ProjectItem projectItem, string codeAlias, Dictionary<Regex, string> regexes)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			var fcm = projectItem.FileCodeModel;
			if (fcm == null)
			{
				return;
			}
			foreach (CodeElement element in fcm.CodeElements)
			{
				ModifyCodeElement(element, codeAlias, regexes);
			}
		}

		/// <summary>
		/// Gives the full name only for an assembly loaded from the global assembly cache;
		/// otherwise, or if FullName throws, the input name comes back unchanged.
		/// </summary>
		static string GetFullName(string referenceName)
		{
			var assembly = LoadAssembly(referenceName, null);
			if (assembly != null && assembly.GlobalAssemblyCache)
			{
				try { return assembly.FullName; }
				catch
				{
				}
			}
			return referenceName;
		}

		/// <summary>
		/// An existing fullPath is loaded from disk; otherwise, or when that fails, the full name
		/// from AssemblyNames1 is loaded. IO and bad-image errors fall back to a partial-name load,
		/// which returns null on the same errors. Other exceptions propagate, and GetFullName
		/// always passes a null path.
		/// </summary>
		static Assembly LoadAssembly(string referenceName, string fullPath)
		{
			Func<Assembly> LoadWithPartialName = () => {
				try
				{
					return Assembly.LoadWithPartialName(referenceName);
				}
				catch (IOException)
				{ }
				catch (BadImageFormatException)
				{ }
				return null;
			};
			Func<Assembly> LoadAssemblyFunc = () =>
			{
				try
				{
					return Assembly.Load(AssemblyNames1.GetAssemblyFullName(referenceName));
				}
				catch (IOException)
				{
					return LoadWithPartialName();
				}
				catch (BadImageFormatException)
				{
					return LoadWithPartialName();
				}
			};

			if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
			{
				return LoadAssemblyFunc();
			}
			try
			{
				return Assembly.LoadFrom(fullPath);
			}
			catch (IOException)
			{
				return LoadAssemblyFunc();
			}
			catch (BadImageFormatException)
			{
				return LoadAssemblyFunc();
			}			
		}

		/// <summary>
		/// Recurses through classes and namespaces; for each function, the text from start point to
		/// end point is passed through the regex replacements and written back with autoformatting.
		/// Properties, fields and other element kinds are left unchanged.
		/// </summary>
		static void ModifyCodeElement(CodeElement codeElement, string assemblyAlias, IDictionary<Regex, string> regexes)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			switch (codeElement.Kind)
			{
				case vsCMElement.vsCMElementClass:
					foreach (CodeElement element in codeElement.Children)
					{
						ModifyCodeElement(element, assemblyAlias, regexes);
					}
					break;
				case vsCMElement.vsCMElementNamespace:
					foreach (CodeElement element in codeElement.Children)
					{
						ModifyCodeElement(element, assemblyAlias, regexes);
					}
					break;
				case vsCMElement.vsCMElementFunction:
					var function = (CodeFunction2)codeElement;
					var startPoint = (EditPoint2)function.StartPoint.CreateEditPoint();
					var endPoint = (EditPoint2)function.EndPoint.CreateEditPoint();

					string body = startPoint.GetText(function.EndPoint);
					body = ScriptUpdater.RegexMatchAndReplace(body, regexes);
					startPoint.ReplaceText(endPoint, body, (int)vsEPReplaceTextOptions.vsEPReplaceTextAutoformat);
					break;				
			}
		}

		/// <summary>
		/// Picks the subclass from the project language identifier: the first case builds a
		/// CSharpReport, the second a VBReport, and any other language throws.
		/// </summary>
		public static Report CreateReport(ProjectItem rpxItem, bool replaceRpxReports, ServiceContainer svc, IUIService uiService, Encoding encodingToWrite)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			switch (ProjectHelper.GetProjectLanguage(rpxItem.ContainingProject))
			{				
				case "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}":
					return new CSharpReport(rpxItem, replaceRpxReports, svc, uiService, encodingToWrite);
				case "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}":
					return new VBReport(rpxItem, replaceRpxReports, svc, uiService, encodingToWrite);
				default:
					throw new ApplicationException("Language currently not supported.");
			}
		}

		/// <summary>
		/// The explicit codeItem overrides the one the constructor picked; the replacement flag is
		/// combined with OR, so this overload can switch replacement on but never off.
		/// </summary>
		public static Report CreateReport(ProjectItem rpxItem, bool replaceRpxReports, ProjectItem codeItem, ServiceContainer svc, IUIService uiService, Encoding encodingToWrite)
		{
			var report = Report.CreateReport(rpxItem, replaceRpxReports, svc, uiService, encodingToWrite);
			ThreadHelper.ThrowIfNotOnUIThread();
			report._codeItem = codeItem;
			if (codeItem != null)
			{
				report._codeFileName = codeItem.FileNames[0];
				report._replaceRpxReports |= report.ForceReportReplacement();
			}
			return report;
		}

		/// <summary>
		/// The code-behind is the first child item whose file differs from the layout file;
		/// replacement is forced when ForceReportReplacement finds both files usable.
		/// </summary>
		internal Report(ProjectItem rpxItem, bool replaceRpxReports, ServiceContainer serviceContainer, IUIService uiService, Encoding encodingToWrite)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			_rpxItem = rpxItem;
			_rpxFileName = _rpxItem.FileNames[0];
			_vsWebProject = WebProjectHelper.IsWebSiteProject(rpxItem);
			_project = _rpxItem.ContainingProject;
			_encodingToWrite = encodingToWrite;
			_uiService = uiService;
			_serviceContainer = serviceContainer;
			if (_rpxItem.ProjectItems != null)
			{
				foreach (ProjectItem innerItem in _rpxItem.ProjectItems)
				{
					string innerFileName = innerItem.FileNames[0];
					if (innerFileName != _rpxFileName)
					{
						_codeFileName = innerFileName;
						_codeItem = innerItem;
						break;
					}
				}
			}
			_replaceRpxReports = replaceRpxReports || ForceReportReplacement();
		}

		/// <summary>
		/// True only when the layout file exists with an .rpx extension and the code file exists
		/// with a .cs or .vb extension. Example: Report1.rpx with child Report1.rpx.cs gives true;
		/// Report1.rpx without a child gives false.
		/// </summary>
		bool ForceReportReplacement()
		{
			bool canConvertRpx = File.Exists(_rpxFileName) && _rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase);
			bool canConvertCs = !string.IsNullOrEmpty(_codeFileName) && File.Exists(_codeFileName) && (_codeFileName.EndsWith(".CS", StringComparison.InvariantCultureIgnoreCase) ||
				_codeFileName.EndsWith(".VB", StringComparison.InvariantCultureIgnoreCase));
			return canConvertRpx && canConvertCs;
		}

		#region IConvertableProjectItem Members

		public void Dispose()
		{
			// nothing to do here
		}

		#endregion		

		public Project ContainingProject
		{
			get { return _project; }
		}

		public string MainFile
		{
			get { return _rpxFileName; }
		}

		/// <summary>
		/// Empty when there is no code file or when it is the main file itself.
		/// </summary>
		public IList<string> ChildFiles
		{
			get
			{
				if (_rpxFileName == _codeFileName || string.IsNullOrEmpty(_codeFileName))
				{
					return new string[0];
				}
				return new string[] { _codeFileName };
			}
		}

		/// <summary>
		/// Returns false when no code processor supports the project. Open editors for both files
		/// are closed with a save prompt before the files on disk are rewritten.
		/// </summary>
		bool IConvertableProjectItem.Modify(IConvertationContext context)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			CodeProcessor codeProcessor = context.FindCodeProcessor(ContainingProject);
			if (codeProcessor == null)
			{
				return false; // project is not supported
			}
			// close rpx/code-behind files
			if (_rpxItem.Document != null)
			{
				_rpxItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
			}
			if (_codeItem != null && _codeItem.Document != null)
			{
				_codeItem.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
			}
			ModifyImpl(codeProcessor, ProcessingMode.FullUpdate);
			return true;
		}

		public override string ToString()
		{
			return _rpxFileName;
		}

		public string GetDisplayName()
		{
			return _rpxFileName;
		}

		public bool CanBeSkipped
		{
			get { return false; }
		}

		protected ServiceContainer ServiceContainer
		{
			get { return _serviceContainer; }
		}

		/// <summary>
		/// Non-layout files take the code-based path. Otherwise the code is read and updated, then
		/// the layout is either replaced by code or updated in place. After a replacement,
		/// _codeItem is null and _rpxFileName ends in .cs or .vb, so the final branch runs the code
		/// processor on the new main item.
		/// </summary>
		void ModifyImpl(CodeProcessor codeProcessor, ProcessingMode processingMode)
		{
			if (!_rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
			{
				ModifyCodeBasedReport(codeProcessor, processingMode);
				return;
			}
			string codeFile;
			string code = GetCodeBehind(out codeFile);
			byte[] resourceFile = null;
			if (!string.IsNullOrEmpty(code))
			{
				UpdateCodeBehind(codeProcessor, codeFile, ref code, out resourceFile);
			}
			if (_replaceRpxReports && code != null)
			{
				ReplaceRpxReport(codeFile, code);
				AddResourcesFile(resourceFile, codeFile);
			}
			else
			{
				UpdateRpx();
			}
			if (_codeItem != null)
			{
				codeProcessor.ModifyCode(_codeItem, processingMode);
			}
			else if (!_rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
			{
				codeProcessor.ModifyCode(_rpxItem, processingMode);
			}
		}

		/// <summary>
		/// Reads the existing code-behind when one exists. Otherwise the project's default
		/// namespace is used ("Default" if it can't be read) and a code file is generated only when
		/// replacing. If not replacing, both code and codeFile stay null.
		/// </summary>
		string GetCodeBehind(out string codeFile)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			codeFile = _codeFileName;
			string code = null;
			if (string.IsNullOrEmpty(codeFile))
			{
				string namespaceName = "Default";
				try
				{
					Property defaultValue = _project.Properties.Item("DefaultNamespace");
					if (defaultValue != null)
					{
						namespaceName = defaultValue.Value as string;
					}
				}
				catch
				{
				}
				if (_replaceRpxReports)
				{
					codeFile = GenDefaultCodeFile(_encodingToWrite, _rpxFileName, namespaceName, out code);
				}
			}
			else
			{
                using (var fs = new FileStream(_codeFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (var reader = ARReportConverter.CreateStreamReader(fs))
					code = reader.ReadToEnd();
			}
			return code;
		}

		/// <summary>
		/// Must run after ReplaceRpxReport, since _rpxItem is then the new code item that the .resx
		/// is nested under. For a web site project the file goes into App_GlobalResources if that
		/// folder exists; every exception is swallowed.
		/// </summary>
		void AddResourcesFile(byte[] resourceFile, string codeFile)
		{
			try
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				if (resourceFile != null)
				{
					string resourceFileName = GetResourceFile(codeFile, resourceFile);
					if (resourceFileName != string.Empty)
					{
						if (_vsWebProject)
						{
							var item = DTEHelper.GetProjectItem(_project.ProjectItems, "App_GlobalResources");
							if (item != null)
							{
								item.ProjectItems.AddFromFile(resourceFileName);
							}
						}
						else
						{
							_rpxItem.ProjectItems.AddFromFile(resourceFileName);
						}
					}
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Loads the layout through a designer host. Loader errors are joined one per line into an
		/// exception, and a root that isn't a SectionReport also throws. The script is updated and
		/// the layout saved over the same file with newlines entitized.
		/// </summary>
		void UpdateRpx()
		{
			var loader = new ConverterDesignerLoader(_rpxFileName);
			var host = new DesignerHost(_serviceContainer);
			host.LoadDocument(loader);

			if (loader.Errors.Count > 0)
			{
				var sb = new StringBuilder();
				foreach (string error in loader.Errors)
				{
					sb.AppendFormat("{0}\r\n", error);
				}
				throw new ApplicationException(sb.ToString());
			}

			var report = host.RootComponent as SectionReport;
			if (report == null)
			{
				throw new ApplicationException(string.Format(Resources.CouldNotParseRpxFile, _rpxFileName));
			}
			report.Script = ScriptUpdater.UpdateScript(report.Script);

			using (XmlWriter writer = XmlHelper.CreateXmlWriter(_rpxFileName, 
                new XmlWriterSettings { 
                    NewLineHandling = NewLineHandling.Entitize, 
                    Encoding = _encodingToWrite
                }))
			{
				report.SaveLayout(writer);
			}
		}

		/// <summary>
		/// The old items are deleted before the code is written, because codeFile can be the old
		/// code-behind path and the new file must be re-created there. Afterwards the main item and
		/// file name point at the added code file; empty code skips the write and adds the file as
		/// it is.
		/// </summary>
		void ReplaceRpxReport(string codeFile, string code)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			if (_codeItem != null)
			{
				_codeItem.Delete();
				_codeItem = null;
				_codeFileName = null;
			}
			_rpxItem.Delete();
			if (!string.IsNullOrEmpty(code))
			{
				using (var fs = new FileStream(codeFile, FileMode.Create, FileAccess.Write, FileShare.Read))
				using (TextWriter writer = new StreamWriter(fs, _encodingToWrite))
					writer.Write(code);
			}
			_rpxItem = _project.ProjectItems.AddFromFile(codeFile);
			_rpxFileName = codeFile;
		}

		/// <summary>
		/// Detects a data source field, for example "public MyDataSet ds = null;" yields type
		/// MyDataSet. It then checks whether member declarations already exist, generates the
		/// initialization text, merges class names, inserts member declarations if they were
		/// missing, and renames the class. The updated text is returned through the code parameter.
		/// </summary>
		void UpdateCodeBehind(CodeProcessor codeProcessor, string codeFile, ref string code, out byte[] resourceFile)
		{
			resourceFile = null;

			//get data
			string datasourceTypeName = string.Empty;
			bool hasDataSource = false;
			Regex regexGetDatasourceTypeName = null;
			if (this is CSharpReport)
			{
				regexGetDatasourceTypeName = new Regex(@"(public)\s+(?<TypeName>\S+)\s*ds\s*=\s*null;");
			}
			else if (this is VBReport)
			{
				regexGetDatasourceTypeName = new Regex(@"(Public)\s+ds\s*As\s*(?<TypeName>\S+)\s*=\s*Nothing");
			}

			if (regexGetDatasourceTypeName != null)
			{
				Match match = regexGetDatasourceTypeName.Match(code);
				if (match.Success)
				{
					if (match.Groups["TypeName"].Success)
					{
						datasourceTypeName = match.Groups["TypeName"].Value;
						hasDataSource = true;
					}
				}
			}

			//get member variables
			bool getMemberVariables = false;
			Regex regexIsAlreadyGetMemberVariables = null;
			if (this is CSharpReport)
			{
				regexIsAlreadyGetMemberVariables = new Regex(@"(private)\s+(?<TypeName>\S+)\s*(?<MemberVariable>\S+)\s*=\s*null;");
			}
			else if (this is VBReport)
			{
				regexIsAlreadyGetMemberVariables = new Regex(@"(Private)\s+(WithEvents)\s+(?<MemberVariable>\S+)\s*As\s*(?<TypeName>\S+)\s*=\s*Nothing");
			}

			if (regexIsAlreadyGetMemberVariables != null)
			{
				Match match = regexIsAlreadyGetMemberVariables.Match(code);
				if (match.Success)
				{
					getMemberVariables = true;
				}
				else
				{
					Regex regexIsAlreadyGetMemberVariables2 = null;
					if (this is CSharpReport)
					{
						regexIsAlreadyGetMemberVariables2 = new Regex(@"(private)\s+(?<TypeName>\S+)\s*(?<MemberVariable>\S+);");
					}
					else if (this is VBReport)
					{
						regexIsAlreadyGetMemberVariables2 = new Regex(@"(Private)\s+(?<MemberVariable>\S+)\s*As\s*(?<TypeName>\S+)");
					}
					if (regexIsAlreadyGetMemberVariables2 != null)
					{
						match = regexIsAlreadyGetMemberVariables2.Match(code);
						if (match.Success)
						{
							getMemberVariables = true;
						}
					}
				}
				//Making InitializeComponent
				string memVar;
				// The flag passed is !getMemberVariables, so member declarations are generated
				// only when the code has none yet.
				var funcText = GetInintializedComponentText(_encodingToWrite, _rpxFileName, codeFile, hasDataSource, datasourceTypeName, !getMemberVariables, out resourceFile, out memVar);

				//変換前のコードで使用しているクラス名を新しく作成したコードと統合して定義漏れを防止する
				code = ReplaceClassNamesInFunctionText(code, funcText, codeProcessor.GetAssemblyAlias(_rpxItem));

				//make inittalizing code block
				if (!getMemberVariables)
				{
					Regex regex = null;
					if (this is CSharpReport)
					{
						regex = new Regex(@"(class)\s+(?<ClassName>\w+)\s*:\s*(?<BaseClass>\S+)\s*({)\s*");
					}
					else if (this is VBReport)
					{
						regex = new Regex("(#Region \"ActiveReports Designer generated code\")\\s*");
					}
					if (regex != null)
					{
						match = regex.Match(code);
						if (match.Success)
						{
							// Declarations go right after the class's opening brace (C#) or the
							// designer region marker (VB), past any whitespace the pattern
							// consumed.
							code = code.Insert(match.Index + match.Length, memVar + "\r\n\r\n\t\t");
						}
					}
				}
				//Findign Class Name
				var className = FindClassName(code);
				if (className != string.Empty)
				{
					code = ReplaceClassName(code, className);
				}
			}
		}

        /// <summary>
        /// Null or empty data gives an empty string. The name comes from the code file, so
        /// C:\p\Report1.cs gives C:\p\Report1.resx. Web site projects instead use project FileName
        /// + "App_GlobalResources" + "\Report1.resx", and the folder is created if it is missing.
        /// An existing file is truncated; any exception gives an empty string.
        /// </summary>
        protected string GetResourceFile(string codeFileName, byte[] resourceData)
        {
            if (resourceData == null || resourceData.Length == 0)
            {
                return string.Empty;
            }
            var path = Path.GetDirectoryName(codeFileName);
            var name = Path.GetFileNameWithoutExtension(codeFileName);
            if (path == null)
            {
                path = string.Empty;
            }
            name = Path.Combine(path, name + ".resx");
            try
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                if (_vsWebProject)
                {
                    // for ASP.NET web application project, the resources file should be added to App_GlobalResoruces dir
                    var item = DTEHelper.GetProjectItem(_project.ProjectItems, "App_GlobalResources");
                    if (item == null)
                    {
                        item = _project.ProjectItems.AddFolder("App_GlobalResources", "");
                    }
                    //item becomes null after creating failure.
                    if (item == null)
                    {
                        // If the folder can't be obtained or created, the local name is returned
                        // without writing any data.
                        return name;
                    }

                    var index = name.LastIndexOf('\\');
                    if (index < 0)
                    {
                        return name;
                    }
                    name = _project.FileName + "App_GlobalResources" + name.Substring(index, name.Length - index);
                }
                using (var fs = new FileStream(name, !File.Exists(name) ? FileMode.Create : FileMode.Truncate, FileAccess.Write, FileShare.Read))
                using (var writer = new BinaryWriter(fs, _encodingToWrite))
                    writer.Write(resourceData, 0, resourceData.Length);
            }
            catch (Exception)
            {
                // could not generate resource file
                name = string.Empty;
            }
            return name;
        }

		/// <summary>
		/// Compiled only in DEBUG builds, and silent when no UI service was given.
		/// </summary>
		[Conditional("DEBUG")]
		void ShowMessageBox(string text, string caption)
		{
			if (_uiService != null)
			{
				_uiService.ShowMessage(text, caption);
			}
		}

		/// <summary>
		/// Scans backward and returns the index of the third closing brace from the end; "a}b}c}d}"
		/// has braces at 1, 3, 5 and 7 and returns 3. Index 0 is never checked, and fewer than
		/// three braces give 0.
		/// </summary>
		protected static int FindEndOfInitializeComponent(string code, int startIndex)
		{
			int importEnd = 0;
			int i = 0;
			for (int j = code.Length - 1; j > 0; j--)
			{
				if (code[j] == '}')
				{
					i++;
				}
				if (i == 3)
				{
					importEnd = j;
					break;
				}
			}
			return importEnd;
		}

		/// <summary>
		/// Implemented per language; UpdateCodeBehind takes the returned initialization text, the
		/// .resx bytes and the member declarations from it.
		/// </summary>
		protected abstract string GetInintializedComponentText(Encoding encodingToWrite, string rpxFileName, string codeFileName, bool hasDataSource,
			string dsTypeName, bool getMemberVariables, out byte[] resxData, out string memberVariables);

		protected abstract string ReplaceClassNamesInFunctionText(string code, string replaceText, string assemblyAlias);

		protected abstract string ReplaceClassName(string code, string className);

		protected abstract string FindClassName(string code);

		protected abstract string GetInintializedComponentInnerText(string text);

		/// <summary>
		/// Implemented per language; GetCodeBehind calls it when there is no code-behind and gets
		/// back the new code file path and its text.
		/// </summary>
		protected abstract string GenDefaultCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code);

		protected abstract string FindEventsInOldCode(string oldCode);

	}
}
