using System;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Property of an Embedded Image
	/// </summary>
	[Serializable]
	public sealed  class Property
	{
		private string _name;
		private ExpressionInfo _value;

		/// <summary>
		/// Property Constructor
		/// </summary>
		public Property(string name, ExpressionInfo value)
		{
			// Name and value are stored as given with no null checks. Both setters behave the same
			// way.
			_name = name;
			_value = value;
		}
		/// <summary>
		/// Property Name
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		/// <summary>
		/// Property value
		/// </summary>
		public ExpressionInfo Value
		{
			get { return _value; }
			set { _value = value; }
		}
	}
}
