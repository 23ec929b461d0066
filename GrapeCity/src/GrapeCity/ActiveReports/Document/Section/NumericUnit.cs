using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;

using GrapeCity.ActiveReports.Core.Document.Support;
namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Represents a value with a unit type: Inches, Pixel, Percentage, Twips or Auto.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)] // added EditorBrowsable attribute to hide the class from design mode DataBindings dialog
	public class NumericUnit : System.ComponentModel.Component
	{
		private float data = 0;
		/// <summary>
		/// Raised by the Type and Value setters only when the value actually changes.
		/// </summary>
		internal PropertyChangedEventHandler PropertyChanged;
		private UnitType type;

		/// <summary>
		/// Gets or sets the type of the value.
		/// </summary>
		/// <value>The type of the value.</value>
		public UnitType Type
		{
			get { return this.type; }
			set
			{
				if (this.type != value)
				{
					this.type = value;
					if (this.PropertyChanged != null)
						this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Type"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the data.
		/// </summary>
		public float Value
		{
			get
			{
				return this.data;
			}
			set
			{
				if (this.data != value)
				{
					this.data = value;

					if (this.PropertyChanged != null)
						this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Value"));
				}
			}
		}

		internal void Save(BinaryWriter writer)
		{
			// Binary layout is an Int16 type followed by a Single value; Load reads them in the
			// same order.
			writer.Write((short)this.type);
			writer.Write(this.Value);
		}

		internal void Load(BinaryReader reader)
		{
			this.type = (UnitType)reader.ReadInt16();
			// Type is assigned to the field without an event; Value goes through its setter and
			// raises PropertyChanged if it changed.
			this.Value = reader.ReadSingle();
		}

		internal bool WriteXml(string prefix, XmlElement controlNode)
		{
			AttributeHelper.WriteInt32Attr(controlNode, prefix + "Type", (int)this.type);
			AttributeHelper.WriteSingleAttr(controlNode, prefix + "Data", this.data);
			return true;
		}

		internal bool ReadXml(string prefix, XmlNode controlNode)
		{
			int t = 0;
			// Both fields are written directly, so ReadXml raises no PropertyChanged.
			AttributeHelper.ReadInt32(controlNode, prefix + "Type", ref t);
			this.type = (UnitType)t;
			AttributeHelper.ReadSingle(controlNode, prefix + "Data", ref this.data);
			return true;
		}

		/// <summary>
		/// Converts to inches, except that Percentage returns the unit of containersWidth.
		/// Examples: 96 px at 96 dpi gives 1; 50% of 8 gives 4; 720 twips gives 0.5. Auto and
		/// unknown types give 0.
		/// </summary>
		internal float CalculateValue(float dpiX, float containersWidth)
		{
			switch (this.type)
			{
				case UnitType.Inches:
					return this.Value;
				case UnitType.Pixel:
					// Float division: a dpiX of 0 gives infinity, or NaN when Value is also 0.
					return this.Value / dpiX;
				case UnitType.Percentage:
					return (this.Value * containersWidth) / 100.0f;
				case UnitType.Twips:
					return this.Value / 1440.0f; //1440 twips = 1 inch
				default:
					return 0.0f;
			}
		}

		/// <summary>
		/// Same rules as CalculateValue, using the vertical dpi and the container height.
		/// </summary>
		internal float CalculateValueY(float dpiY, float containersHeight)
		{
			switch (this.type)
			{
				case UnitType.Inches:
					return this.Value;
				case UnitType.Pixel:
					return this.Value / dpiY;
				case UnitType.Percentage:
					return (this.Value * containersHeight) / 100.0f;
				case UnitType.Twips:
					return this.Value / 1440.0f; //1440 twips = 1 inch
				default:
					return 0.0f;
			}
		}

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			switch (this.type)
			{
				case UnitType.Pixel:
					// data.ToString uses the current culture, so the decimal separator varies by
					// culture.
					return string.Format("Pixels: {0}", data.ToString());
				case UnitType.Percentage:
					return string.Format("Percentage: {0}%", data.ToString());
				case UnitType.Inches:
					return string.Format("Inches: {0}", data.ToString());
				case UnitType.Twips:
					return string.Format("Twips: {0}", data.ToString());
                case UnitType.Auto:
                    return string.Format("Auto");
                default:
					return "";
			}
		}

		/// <summary>
		/// Creates new NumericUnit that is a copy of the current instance.
		/// </summary>
		/// <returns>A copy of NumericUnit value.</returns>
		public NumericUnit Clone()
		{
			// The copy starts with no PropertyChanged subscribers.
			NumericUnit unit = new NumericUnit();
			unit.data = data;
			unit.type = type;
			return unit;
		}
	}
}
