/*
 * Holds a small tree of named nodes whose text output is the node's own text, or, when that is
 * null, its children's output joined in order; the file also declares an exception whose message
 * reports the FormulaError it was built with.
 */
using System;
using System.Collections;
using System.Text;
using GrapeCity.ActiveReports.Chart.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class MarkupNode
	{
		private string name;
		private string text;
		private ArrayList children;

		private MarkupNode()
		{
			children = new ArrayList();
		}

		public MarkupNode(string name, string text)
			: this()
		{
			this.name = name;
			this.text = text;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public ArrayList Children
		{
			get { return children; }
		}

		public override string ToString()
		{
			// A non-null text, even an empty one, takes precedence, so the children of such a node
			// never appear in its output.
			if (text != null)
			{
				return text;
			}
			var builder = new StringBuilder();
			foreach (MarkupNode child in children)
			{
				builder.Append(child.ToString());
			}
			return builder.ToString();
		}
	}

	internal class XmlSerializationException : Exception
	{
		private FormulaError error;

		public XmlSerializationException(FormulaError error)
		{
			this.error = error;
		}

		public override string Message
		{
			get
			{
				return "Error at:" + error.ToString();
			}
		}
	}
}
