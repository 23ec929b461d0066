/*
 * Exception thrown by ExpressionParser for any syntax error. It keeps the ParseError and builds
 * Message from it, prefixed with "Value parsing error: ".
 */
using System;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Parser
{
	[Serializable] 
	internal class ParserException: Exception 
	{ 
		ParseError _message; 

		public ParserException(ParseError parserMessage)
		{
			_message = parserMessage; 
		} 
		public override string Message 
		{
			get { return "Value parsing error: " + _message.ToString() ; }
		}
 
		protected ParserException (System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) :base(info, context) {} 
	}
}
