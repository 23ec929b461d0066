using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
	/// <summary>
	/// Contains an array of multiple values for a multi-value Parameter object.
	/// </summary>
	[Serializable]
	public sealed class MultiValueParameter : Parameter
	{
		/// <summary>
		/// Kept parallel to _values by the caller; nothing here checks that both arrays have the
		/// same length.
		/// </summary>
		private string[] _labels;
		private object[] _values;

		/// <summary>
		/// Constructor for the MultiValueParameter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MultiValueParameter()
		{
		}

		/// <summary>Gets the number of values contained in the parameter.</summary>
		public override int Count => _values?.Length ?? 0;

		/// <summary>Gets the state of the parameter, either single value or multiple values.</summary>
		public override bool IsMultiValue => true;

		/// <summary>Gets and sets the string label for the parameter.</summary>
		[DataMember]
		public override object Label
		{
			get { return _labels; }
			// The casts throw InvalidCastException for anything other than an array of the exact
			// type; null is accepted.
			set { _labels = (string[])value; }
		}

		/// <summary>Gets and sets the value of the parameter.</summary>
		[DataMember]
		public override object Value
		{
			// Count follows this array, so a null array gives 0.
			get { return _values; }
			set { _values = (object[])value; }
		}
	}
}
