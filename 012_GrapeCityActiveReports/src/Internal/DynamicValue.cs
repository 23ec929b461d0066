/*
 * Holds one of an int, float, string or Color and remembers which kind was set last, because each
 * setter also records that type. ToString prints only that last-set value. The getters always
 * return their own field, whatever was set last.
 */
using System.Drawing;
using System;

namespace GrapeCity.ActiveReports.Internal
{
	internal struct DynamicValue
	{
		private enum eDType
		{
			None = 0,
			Int = 1,
			Float = 2,
			String = 3,
			Color = 4
		}

		/// <summary>
		/// A default struct starts as None, so ToString returns an empty string until a setter
		/// runs.
		/// </summary>
		private eDType m_currentType;

		private int m_int;
		public int IntValue
		{
			get
			{
				return m_int;
			}
			set
			{
				m_currentType = DynamicValue.eDType.Int;
				this.m_int = value;
			}
		}
		private float m_float;
		public float FloatValue
		{
			get
			{
				return m_float;
			}
			set
			{
				m_currentType = DynamicValue.eDType.Float;
				this.m_float = value;
			}
		}
		private string m_string;
		public string StringValue
		{
			get
			{
				return m_string;
			}
			set
			{
				m_currentType = DynamicValue.eDType.String;
				this.m_string = value;
			}
		}
		private Color m_color;
		public Color ColorValue
		{
			get
			{
				return m_color;
			}
			set
			{
				m_currentType = DynamicValue.eDType.Color;
				this.m_color = value;
			}
		}

		/// <summary>
		/// After IntValue = 5 and then FloatValue = 2.5f, the type is Float, so this returns the
		/// float's text. The int 5 is still stored but is not shown.
		/// </summary>
		public override string ToString()
		{
			switch (m_currentType)
			{
				case eDType.Color:
					return m_color.ToString();
				case eDType.Float:
					return m_float.ToString();
				case eDType.Int:
					return m_int.ToString();
				case eDType.String:
					return m_string;
				default:
					return "";
			}
		}
	}
}
