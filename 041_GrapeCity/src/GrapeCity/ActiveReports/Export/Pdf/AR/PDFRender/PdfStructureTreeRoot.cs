using System.Collections.Generic;
using System.Drawing;
using CalroRenamics.JaldaFen.PdfEngine;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.AR.PDFRender
{
	/// <summary>
	/// Written for this tree from its callers (PdfRender, PdfRenderContext, PsPages, PsPage, PdfExport): the
	/// structure tree of a tagged PDF (PDF/A "a" and "u" levels, PDF/UA). A Document element holds one Page
	/// element per page; sections, controls and links nest below it. Each control is a marked-content sequence
	/// of its page (MCID), and the parent tree maps every page's MCIDs back to their elements.
	/// </summary>
	internal sealed class PdfStructureTreeRoot
	{
		private readonly Element _document = new Element("Document", null);
		private readonly Dictionary<string, string> _roleMap = new Dictionary<string, string>();
		private readonly List<List<Element>> _pageMcids = new List<List<Element>>();
		private readonly Dictionary<int, int> _pageObjectIds = new Dictionary<int, int>();
		private readonly List<Element> _annotationParents = new List<Element>();
		private Element _current;
		private Element _control;
		private int _pageIndex = -1;

		public PdfStructureTreeRoot()
		{
			_current = _document;
			_document.Title = "Document";
		}

		/// <summary>Maps the element types this tree uses to standard structure types.</summary>
		public void CreateRoleMap()
		{
			_roleMap["Page"] = "Part";
			_roleMap["Section"] = "Sect";
			_roleMap[ControlType.Textbox.ToString()] = "Caption";
			_roleMap[ControlType.Shape.ToString()] = "Art";
			_roleMap[ControlType.Label.ToString()] = "P";
			_roleMap[ControlType.Line.ToString()] = "P";
		}

		/// <summary>Starts the Page element of the next page.</summary>
		public void StartPage(bool firstPage)
		{
			_pageIndex++;
			_pageMcids.Add(new List<Element>());
			_current = _document.Add(new Element("Page", _document) { PageIndex = _pageIndex, Title = "Page " + (_pageIndex + 1) });
		}

		public void EndPage(bool lastPage)
		{
			_current = _document;
			_control = null;
		}

		public void StartSection(string name)
		{
			_current = _current.Add(new Element("Section", _current) { PageIndex = _pageIndex, Title = name });
		}

		public void EndSection()
		{
			if (_current.Type == "Section")
				_current = _current.Parent;
		}

		/// <summary>
		/// Starts the element of a control and opens its marked content on <paramref name="page"/>. Tables are
		/// divisions; control types without a role become figures.
		/// </summary>
		public void StartControl(PsPage page, RectangleF bounds, ControlType controlType, string title, string altText)
		{
			string type = controlType == ControlType.Table ? "Div" : controlType.ToString();
			if (type != "Div" && !_roleMap.ContainsKey(type))
				_roleMap[type] = "Figure";
			var element = new Element(type, _current) { PageIndex = _pageIndex, Title = title, Alt = altText };
			_current = _current.Add(element);
			_control = element;
			if (_pageIndex < 0)
				return;
			List<Element> mcids = _pageMcids[_pageIndex];
			element.Mcids.Add(mcids.Count);
			page.BeginMarkedContent(type, mcids.Count);
			mcids.Add(element);
		}

		public void EndControl(PsPage page)
		{
			if (_control == null)
				return;
			if (_control.Mcids.Count > 0)
				page.EndMarkedContent();
			_current = _control.Parent;
			_control = null;
		}

		/// <summary>Adds text of the current control as its actual text.</summary>
		public void SetControlText(string text)
		{
			if (_control == null || string.IsNullOrEmpty(text))
				return;
			_control.ActualText = string.IsNullOrEmpty(_control.ActualText) ? text : _control.ActualText + " " + text;
		}

		/// <summary>Starts a Link element; the returned item is handed to the page's link annotation.</summary>
		public object StartLink(RectangleF bounds, string link)
		{
			var element = new Element("Link", _current) { PageIndex = _pageIndex, Alt = link };
			_current = _current.Add(element);
			return element;
		}

		public void EndLink()
		{
			if (_current.Type == "Link")
				_current = _current.Parent;
		}

		/// <summary>Called by PsPage when it writes the /Page object of page <paramref name="pageIndex"/>.</summary>
		public void SetPageObjectId(int pageIndex, int objectId)
		{
			_pageObjectIds[pageIndex] = objectId;
		}

		/// <summary>
		/// Called by PsPage for the link annotation of a Link element: the element refers to the annotation, and
		/// the returned key (after the keys of the pages) leads from the annotation back to the element.
		/// </summary>
		public int AddLinkAnnotation(object structItem, int annotationId, int pageIndex)
		{
			var element = (Element)structItem;
			element.Annotations.Add(annotationId);
			if (element.PageIndex < 0)
				element.PageIndex = pageIndex;
			_annotationParents.Add(element);
			return _pageMcids.Count + _annotationParents.Count - 1;
		}

		/// <summary>
		/// Writes the structure tree root, the parent tree, one MCID array per page and the elements; returns the
		/// root's object id. For PDF/UA a figure without alternate text gets its title as one.
		/// </summary>
		public int Write(PdfStreamWriter writer, int pageCount, bool isPdfUA)
		{
			int rootId = writer.GetCurrentObjectID();
			int parentTreeId = rootId + 1;
			int firstArrayId = parentTreeId + 1;
			var elements = new List<Element>();
			Number(_document, elements, firstArrayId + pageCount);

			writer.StartObj();
			writer.WriteLine("<<");
			writer.WriteLine("/Type /StructTreeRoot");
			writer.WriteLine("/K {0} 0 R", _document.ObjectId);
			writer.WriteLine("/ParentTree {0} 0 R", parentTreeId);
			writer.WriteLine("/ParentTreeNextKey {0}", _pageMcids.Count + _annotationParents.Count);
			if (_roleMap.Count > 0)
			{
				writer.Write("/RoleMap <<");
				foreach (KeyValuePair<string, string> role in _roleMap)
					writer.Write(" /{0} /{1}", role.Key, role.Value);
				writer.WriteLine(" >>");
			}
			writer.WriteLine(">>");
			writer.EndObj();

			writer.StartObj();
			writer.WriteLine("<<");
			writer.Write("/Nums [");
			for (int i = 0; i < pageCount; i++)
				writer.Write(" {0} {1} 0 R", i, firstArrayId + i);
			for (int i = 0; i < _annotationParents.Count; i++)
				writer.Write(" {0} {1} 0 R", _pageMcids.Count + i, _annotationParents[i].ObjectId);
			writer.WriteLine(" ]");
			writer.WriteLine(">>");
			writer.EndObj();

			for (int i = 0; i < pageCount; i++)
			{
				writer.StartObj();
				writer.Write("[");
				if (i < _pageMcids.Count)
				{
					foreach (Element element in _pageMcids[i])
						writer.Write(" {0} 0 R", element.ObjectId);
				}
				writer.WriteLine(" ]");
				writer.EndObj();
			}

			foreach (Element element in elements)
				WriteElement(writer, element, rootId, isPdfUA);
			return rootId;
		}

		private static void Number(Element element, List<Element> elements, int firstId)
		{
			element.ObjectId = firstId + elements.Count;
			elements.Add(element);
			foreach (Element kid in element.Kids)
				Number(kid, elements, firstId);
		}

		private void WriteElement(PdfStreamWriter writer, Element element, int rootId, bool isPdfUA)
		{
			writer.StartObj();
			writer.WriteLine("<<");
			writer.WriteLine("/Type /StructElem");
			writer.WriteLine("/S /{0}", element.Type);
			// The Document element's parent is the root.
			writer.WriteLine("/P {0} 0 R", element.Parent == null ? rootId : element.Parent.ObjectId);
			int pageId;
			if (element.PageIndex >= 0 && _pageObjectIds.TryGetValue(element.PageIndex, out pageId))
				writer.WriteLine("/Pg {0} 0 R", pageId);
			if (!string.IsNullOrEmpty(element.Title))
			{
				writer.Write("/T ");
				writer.WriteLiteralString(element.Title, true);
			}
			string alt = element.Alt;
			string role;
			if (string.IsNullOrEmpty(alt) && isPdfUA && _roleMap.TryGetValue(element.Type, out role) && role == "Figure")
				alt = element.Title;
			if (!string.IsNullOrEmpty(alt))
			{
				writer.Write("/Alt ");
				writer.WriteLiteralString(alt, true);
			}
			if (!string.IsNullOrEmpty(element.ActualText))
			{
				writer.Write("/ActualText ");
				writer.WriteLiteralString(element.ActualText, true);
			}
			writer.Write("/K [");
			foreach (int mcid in element.Mcids)
				writer.Write(" {0}", mcid);
			foreach (int annotationId in element.Annotations)
				writer.Write(" << /Type /OBJR /Obj {0} 0 R >>", annotationId);
			foreach (Element kid in element.Kids)
				writer.Write(" {0} 0 R", kid.ObjectId);
			writer.WriteLine(" ]");
			writer.WriteLine(">>");
			writer.EndObj();
		}

		private sealed class Element
		{
			public readonly string Type;
			public readonly Element Parent;
			public readonly List<Element> Kids = new List<Element>();
			public readonly List<int> Mcids = new List<int>();
			public readonly List<int> Annotations = new List<int>();
			public int PageIndex = -1;
			public string Title;
			public string Alt;
			public string ActualText;
			public int ObjectId;

			public Element(string type, Element parent)
			{
				Type = type;
				Parent = parent;
			}

			public Element Add(Element kid)
			{
				Kids.Add(kid);
				return kid;
			}
		}
	}
}
