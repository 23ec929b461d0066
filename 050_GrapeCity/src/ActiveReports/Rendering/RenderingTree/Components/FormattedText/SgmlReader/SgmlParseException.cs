/*
 * An XmlException raised while parsing SGML, which can carry a text description of the parser's
 * entity context.
 */
using System.Runtime.Serialization;
using System.Xml;
using System;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader
{
	[Serializable]
	internal class SgmlParseException : XmlException
	{
		public SgmlParseException()
		{		  
		}
		
		public SgmlParseException(string message) : base(message) 
		{
		}

		// Constructor.
		public SgmlParseException(string message, ParseContext e) : base (message) 
		{
			// With a null context, entityContext stays null, and EntityContext then returns null.
			if (e != null)
			{
				this.entityContext = e.Context();
			}
		}

		public SgmlParseException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected SgmlParseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public string EntityContext
		{
			get 
			{ 
				return this.entityContext; 
			}
		}

		/// <summary>
		/// Set only by the ParseContext constructor; every other constructor leaves it null.
		/// </summary>
		private string entityContext;
	}
}
