using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using System;
using System.Reflection;
using System.IO;
using System.Text;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Win
{
	/// <summary>
	/// Extends functionality of the SectionDocument object.
	/// </summary>
	public static class SectionDocumentExtension
	{
		static Assembly _asmRTFExport, _asmTextExport;

		/// <summary>
		/// Copies pages of the SectionDocument object to the clipboard.
		/// </summary>
		/// <param name="doc">The SectionDocument object pages of which are copied to the clipboard.</param>
		/// <param name="firstPageIndex">The index of the page in the SectionDocument.Pages collection from which pages are copied to the clipboard.</param>
		/// <param name="count">The number of pages to be copied to the clipboard.</param>
		/// <remarks>
		/// Pages will be copied in RTF- and text-format.
		/// </remarks>
		public static void CopyToClipboard(this SectionDocument doc, int firstPageIndex, int count)
		{
			lock (doc)
			{
				DataObject clip = new DataObject();
				// Each format is produced by an export type located by name through reflection; if
				// its assembly, type, Export method or instance is missing, the result is null and
				// that format is stored as null.
				MemoryStream res = SetClipboard(doc, ExportRTF,
					"GrapeCity.ActiveReports.Export.Word.Section.RtfExport", firstPageIndex, count);
				clip.SetData(DataFormats.Rtf, false, res);
				res = SetClipboard(doc, ExportText, 
					"GrapeCity.ActiveReports.Export.Xml.Section.TextExport", firstPageIndex, count);
				clip.SetData(DataFormats.UnicodeText, false, res);
				try
				{
					// The second argument keeps the data on the clipboard after the application
					// exits.
					Clipboard.SetDataObject(clip, true);
				}
				catch (Exception)
				{
					// Do nothing here
				}
			}
		}

		private static MemoryStream SetClipboard(SectionDocument a, Assembly b, String c, int d, int e)
		{
			if (null != b)
			{
				Type t = b.GetType(c);
				if (null != t)
				{
					MethodInfo mi = t.GetMethod("Export", new Type[] { typeof(SectionDocument), typeof(MemoryStream) });
					if (null != mi)
					{
						object obj = Activator.CreateInstance(t);
						if (null != obj)
						{
							object[] parameters = new object[2];
							MemoryStream results = new MemoryStream();
							// Clamps the count so the copy never reads past the last page, e.g. 10
							// pages, start 8, count 5 gives count 2.
							if (d + e > a.Pages.Count)
							{
								e = a.Pages.Count - d;
							}
							SectionDocument selected = new SectionDocument();
							for (int i = d; i < d + e; i++)
							{
								// Pages are cloned into a separate document so the export works on
								// the selection only and leaves the source pages untouched.
								selected.Pages.Add((Page)a.Pages[i].Clone());
							}
							selected.UserPreferences = a.UserPreferences;
							parameters[0] = selected;
							parameters[1] = results;

							try
							{
								// Optional settings are applied only when the export type exposes
								// them; Encoding is set to UTF-16 to match the UnicodeText
								// clipboard format.
								PropertyInfo pi = t.GetProperty("EnableShapes");
								if (pi != null)
									pi.SetValue(obj, true, null);
								pi = t.GetProperty("Encoding");
								if (pi != null)
									pi.SetValue(obj, Encoding.Unicode, null);
								mi.Invoke(obj, parameters);
							}
							catch (NotSupportedException)
							{
							}
							catch (TargetInvocationException e) when (e.InnerException is NotSupportedException)
							{
							}
							return results;
						}
					}
				}
			}
			return null;
		}

		private static Assembly ExportRTF
		{
			get
			{
				if (null == _asmRTFExport)
				{
					// Loaded once and cached; Assembly.Load throws if the export assembly cannot
					// be resolved.
					_asmRTFExport = Assembly.Load(GrapeCity.ActiveReports.Win.Internal.AssemblyNameResolver.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Word"));
				}
				return _asmRTFExport;
			}
		}

		private static Assembly ExportText
		{
			get
			{
				if (null == _asmTextExport)
				{
					_asmTextExport = Assembly.Load(GrapeCity.ActiveReports.Win.Internal.AssemblyNameResolver.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Xml"));
				}
				return _asmTextExport;
			}
		}
	}
}
