namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Xml;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// Makes the layout boxes of a run of sibling nodes, one box a node through LayoutBox2.Create
	/// (written from its callers, the boxes' child builders). Comments, processing instructions, nodes
	/// that give no box and elements whose display is none are passed over. Given the container's own
	/// element (an element without child nodes), it gives that element's replaced content (an image)
	/// when no generated content is asked for, and nothing otherwise.
	/// </summary>
	internal sealed class BoxEnumerator : IEnumerator<LayoutBox2>
	{
		private readonly XmlNode _first;
		private readonly ILayoutBox _container;
		private readonly RenderContext _context;
		private readonly bool _single;
		private XmlNode _next;
		private LayoutBox2 _current;

		private BoxEnumerator(XmlNode first, ILayoutBox container, bool single, RenderContext context)
		{
			_first = first;
			_container = container;
			_single = single;
			_context = context;
			_next = first;
		}

		public static BoxEnumerator Create(XmlNode node, ILayoutBox container, bool generatedContent, RenderContext context)
		{
			bool own = node != null && node == (container as LayoutBox2)?.Content?.Element;
			return new BoxEnumerator(own && generatedContent ? null : node, container, own, context);
		}

		public LayoutBox2 Current => _current;

		object IEnumerator.Current => _current;

		public bool MoveNext()
		{
			while (_next != null)
			{
				XmlNode node = _next;
				_next = _single ? null : node.NextSibling;
				if (node is XmlComment || node is XmlProcessingInstruction)
				{
					continue;
				}
				if (node is StyledElement element && "none".Equals(element.GetComputedStringValue("display", PseudoSelectors.None), StringComparison.InvariantCultureIgnoreCase))
				{
					continue;
				}
				_current = LayoutBox2.Create(IBoxContent.Create(node), _container, _context);
				if (_current != null)
				{
					return true;
				}
			}
			_current = null;
			return false;
		}

		public void Reset()
		{
			_next = _first;
			_current = null;
		}

		public void Dispose()
		{
		}
	}
}
