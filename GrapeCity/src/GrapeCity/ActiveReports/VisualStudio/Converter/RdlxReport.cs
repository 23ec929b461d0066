using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms.Design;
using System.Xml;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// RDLX report
	/// </summary>
	internal class RdlxReport : IConvertableProjectItem
	{
		private readonly ProjectItem _projectItem;
		private readonly string _projectItemFileName;
		private readonly Encoding _encodingToWrite;

		public RdlxReport(ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
		{
			_projectItem = codeItem;
			_projectItemFileName = _projectItem.FileNames[0];
			_encodingToWrite = encodingToWrite;
		}

		public void Dispose()
		{
		}

		public string GetDisplayName()
		{
			return _projectItemFileName;
		}

		/// <summary>
		/// Indicates if this item could be skipped if user wants to convert only code
		/// </summary>
		public bool CanBeSkipped => true;

		/// <summary>
		/// Containing project
		/// </summary>
		public Project ContainingProject => _projectItem.ContainingProject;

		/// <summary>
		/// Main file. For simple items it is same as child file. For code-behind items them points to the main item
		/// </summary>
		public string MainFile => _projectItemFileName;

		/// <summary>
		/// Child files. For simple items it is same as main file. For code-behind items them points to child files
		/// </summary>
		public IList<string> ChildFiles => new string[0];

		/// <summary>
		/// Performs modification
		/// </summary>
		/// <returns>True if file was changed</returns>
		public bool Modify(IConvertationContext context)
		{
			var xml = new XmlDocument();

			//get content
			using (FileStream fs = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (StreamReader sr = ARReportConverter.CreateStreamReader(fs, null))
				{
					xml.Load(sr);


					//iterate child nodes
					foreach (XmlNode rootNode in xml.ChildNodes)
					{
						foreach (XmlNode node in rootNode.ChildNodes)
						{
							if(node.Name=="Code")
								node.InnerText = ProcessContent(node.InnerText);
						}
					}
				}
			}

			var fileName = _projectItemFileName;
			var settings = new XmlWriterSettings();
			// Line breaks are written as character entities so line endings inside embedded code
			// survive the round trip.
			settings.NewLineHandling = NewLineHandling.Entitize;
			settings.Encoding = _encodingToWrite;
			// The document is fully loaded and its reader closed before the same file is opened
			// here for writing.
			using (var w = GrapeCity.ActiveReports.VisualStudio.Tools.XmlHelper.CreateXmlWriter(fileName, settings))
			{
				xml.Save(w);
			}


			// Always reports a change, even when no Code element was found.
			return true;
		}

		/// <summary>
		/// Process file content
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		private string ProcessContent(string content)
		{
			// Both entries are namespace prefixes ending in a dot, so only qualified names inside
			// them are rewritten. Running it again changes nothing, since no output contains the
			// old prefixes.
			return content.Replace("CalroRenamics.Reports.Expressions.Remote.GlobalDataTypes.",
					"GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.")
				.Replace("CalroRenamics.Reports.ReportObjectModel.",
					"GrapeCity.ActiveReports.PageReportModel.");
		}
	}
}
