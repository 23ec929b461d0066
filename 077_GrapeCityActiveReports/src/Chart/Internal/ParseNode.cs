/*
 * Tree node built by ExpressionParser: Type names the grammar rule or token kind, and Value holds
 * a leaf's text and is null for inner nodes. ToString returns Value when it is set, and otherwise
 * the children's text joined with no separator. So with lexemes a, b and 1, the tree for a.b(1)
 * prints as a.b(1).
 */
using System;
using System.Collections;
using System.Text;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class ParseNode
	{
		private ParseNode()
		{
			aoxr = new ArrayList();
		}

		public ParseNode(string type, string value): this()
		{
			aoxp = type;
			aoxq = value;
		}

		public string Type
		{
			get
			{
				return aoxp;
			}
			set
			{
				aoxp = value;
			}
		}

		public string Value
		{
			get
			{
				return aoxq;
			}
			set
			{
				aoxq = value;
			}
		}

		public ArrayList Childs
		{
			get
			{
				return aoxr;
			}
		}

		public override string ToString()
		{
			if (aoxq != null)
			{
				return aoxq;
			}
			StringBuilder tmp = new StringBuilder();
			foreach (ParseNode node in aoxr)
			{
				tmp.Append(node.ToString());
			}
			return tmp.ToString();
		}

		private string aoxp;
		private string aoxq;
		private ArrayList aoxr;
	}
}
