using System;
using System.Runtime.Serialization;
using System.Linq;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
	/// <summary>
	/// A Parameter object encapsulates the information from a single parameter in a parameter object collection.
	/// </summary>
	[Serializable]
	public class Parameter
	{
		/// <summary>
		/// Null means no explicit label, and the getter falls back to the value text.
		/// </summary>
		private string _label;

		/// <summary>
		/// Constructor for the Parameter class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Parameter()
		{
		}

		/// <summary>
		/// Value objects contain a single parameter value for a parameter, which can then be added to the CurrentValues object for use at runtime.
		/// </summary>
		[DataMember]
		public virtual object Value { get; set; }

		/// <summary>
		///  Gets and sets the name of a parameter.
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Gets and sets the prompt for the parameter.
		/// </summary>
		[DataMember]
		public string Prompt { get; set; }

		/// <summary>
		/// Gets and sets the label text for any EmbeddedReport, DateRange or Country-specific parameter.
		/// <para>
		/// For DateRange or Country parameters a key is set in the Value.
		/// </para>
		/// <para>
		/// For EmbeddedReport parameters, the value can be EmbeddedReport.
		/// </para>
		/// </summary>
		[DataMember]
		public virtual object Label
		{
			// With no label set, the value's ToString is returned, and null or DBNull becomes an
			// empty string; for example, a value of 5 gives "5".
			get => _label ?? (Value == null || Value == DBNull.Value ? string.Empty : (object)Value.ToString());
			// Stored as text, so a non-string label keeps only its ToString form.
			set => _label = value?.ToString();
		}

		/// <summary>
		/// Gets the number of values contained in the parameter.
		/// </summary>
		public virtual int Count => 1;

		/// <summary>
		/// Indicates if the parameter contains multiple values.
		/// </summary>
		public virtual bool IsMultiValue => false;

		/// <summary>
		/// Gets the value of the field with the specified name.
		/// </summary>
		/// <param name="name">Name of the parameter property.</param>
		/// <returns>Property value.</returns>
		[System.Runtime.CompilerServices.IndexerName("Properties")]
		public object this[string name]
		{
			get
			{
				// Names are matched without regard to case, and an unknown name returns null
				// rather than throwing.
				if ("Value".Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return Value;
				}
				if ("Name".Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return Name;
				}
				if ("Label".Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return Label;
				}
				if ("Count".Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return Count;
				}
				if ("Prompt".Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return Prompt;
				}
				if ("IsMultiValue".Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return IsMultiValue;
				}

				return null;
			}
		}
	}
}
