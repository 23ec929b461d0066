/*
 * Converts a Border to and from a comma-separated list of Name=Value items. As an
 * ExpandableObjectConverter it also lets a property grid expand the Border's members. ConvertTo
 * writes only the sides whose style is non-zero or whose colour is not Black, and ConvertFrom
 * reads such a list back onto a fresh Border. Colour and style texts go through the TypeDescriptor
 * converters for Color and BorderLineStyle in both directions, so the two methods share one text
 * form.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports;
using System;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal sealed class BorderConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Adds string as a target and leaves every other type to the base converter.
			return ((typeof(string) == destinationType) ? true : base.CanConvertTo(context, destinationType));
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (typeof(string) == destinationType)
			{
				string result = "";
				if (value != null)
				{
					// A non-null value that is not a Border throws InvalidCastException here.
					Border border = (Border)value;
					// Items follow the fixed order Top, Bottom, Left, Right, with style before
					// colour. A Border with every style 0 and every colour Black yields an empty
					// string, not "(None)". Example: a Border whose only change is BottomColor Red
					// gives "BottomColor=Red".
					if (border.TopStyle != 0)
					{
						result += string.Format("TopStyle={0}", border.TopStyle.ToString());
					}
					if (border.TopColor != Color.Black)
					{
						// The comma is added only before the second and later items, so the text
						// never starts or ends with one.
						if (result.Length != 0)
						{
							result += ",";
						}
						result += string.Format("TopColor={0}", TypeDescriptor.GetConverter(typeof(Color)).ConvertToString(border.TopColor));
					}
					if (border.BottomStyle != 0)
					{
						if (result.Length != 0)
						{
							result += ",";
						}
						result += string.Format("BottomStyle={0}", border.BottomStyle.ToString());
					}
					if (border.BottomColor != Color.Black)
					{
						if (result.Length != 0)
						{
							result += ",";
						}
						result += string.Format("BottomColor={0}", TypeDescriptor.GetConverter(typeof(Color)).ConvertToString(border.BottomColor));
					}
					if (border.LeftStyle != 0)
					{
						if (result.Length != 0)
						{
							result += ",";
						}
						result += string.Format("LeftStyle={0}", border.LeftStyle.ToString());
					}
					if (border.LeftColor != Color.Black)
					{
						if (result.Length != 0)
						{
							result += ",";
						}
						result += string.Format("LeftColor={0}", TypeDescriptor.GetConverter(typeof(Color)).ConvertToString(border.LeftColor));
					}
					if (border.RightStyle != 0)
					{
						if (result.Length != 0)
						{
							result += ",";
						}
						result += string.Format("RightStyle={0}", border.RightStyle.ToString());
					}
					if (border.RightColor != Color.Black)
					{
						if (result.Length != 0)
						{
							result += ",";
						}
						result += string.Format("RightColor={0}", TypeDescriptor.GetConverter(typeof(Color)).ConvertToString(border.RightColor));
					}
				}
				else
				{
					// Only a null value produces "(None)".
					result = "(None)";
				}
				return result;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return ((typeof(string) == sourceType) ? true : base.CanConvertFrom(context, sourceType));
		}

		/// <summary>
		/// Starts from a new Border, so sides missing from the text keep its defaults, and "(None)"
		/// or an empty string yields a default Border rather than null. Non-empty pieces without an
		/// '=' continue the value before them, since a custom colour holds commas. Pieces with more
		/// than one '=' and unknown names are skipped. Names match case-sensitively and are not trimmed.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A null value throws NullReferenceException at GetType, before the base converter is
			// reached.
			if (value.GetType() == typeof(string))
			{
				Border border = new Border();
				string[] pieces = ((string)value).Split(new char[1] { ',' });
				// Runs right to left so that a chain of nameless pieces folds into the nearest
				// named piece before it. Example: "TopColor=10, 20, 30" splits into "TopColor=10",
				// " 20" and " 30". At i=2, " 30" is appended to piece 1; at i=1, " 20, 30" is
				// appended to piece 0, restoring "TopColor=10, 20, 30".
				for (int i = pieces.Length - 1; i > 0; i--)
				{
					// The loop stops at i = 1, so a nameless first piece is never merged. Like the
					// emptied pieces, it splits into one part below and is ignored.
					if (pieces[i].Length != 0 && pieces[i].IndexOf('=') < 0)
					{
						pieces[i - 1] += "," + pieces[i];
						pieces[i] = "";
					}
				}
				foreach (string piece in pieces)
				{
					string[] nameAndValue = piece.Split(new char[1] { '=' });
					if (nameAndValue.Length == 2)
					{
						switch (nameAndValue[0])
						{
							case "TopColor":
							{
								// Any exception from a converter leaves the method, so no partly
								// filled Border is returned.
								border.TopColor = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(nameAndValue[1]);
								break;
							}
							case "LeftColor":
							{
								border.LeftColor = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(nameAndValue[1]);
								break;
							}
							case "BottomColor":
							{
								border.BottomColor = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(nameAndValue[1]);
								break;
							}
							case "RightColor":
							{
								border.RightColor = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(nameAndValue[1]);
								break;
							}
							case "TopStyle":
							{
								border.TopStyle = (BorderLineStyle)TypeDescriptor.GetConverter(typeof(BorderLineStyle)).ConvertFromString(nameAndValue[1]);
								break;
							}
							case "LeftStyle":
							{
								border.LeftStyle = (BorderLineStyle)TypeDescriptor.GetConverter(typeof(BorderLineStyle)).ConvertFromString(nameAndValue[1]);
								break;
							}
							case "BottomStyle":
							{
								border.BottomStyle = (BorderLineStyle)TypeDescriptor.GetConverter(typeof(BorderLineStyle)).ConvertFromString(nameAndValue[1]);
								break;
							}
							case "RightStyle":
							{
								border.RightStyle = (BorderLineStyle)TypeDescriptor.GetConverter(typeof(BorderLineStyle)).ConvertFromString(nameAndValue[1]);
								break;
							}
						}
					}
				}
				return border;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
