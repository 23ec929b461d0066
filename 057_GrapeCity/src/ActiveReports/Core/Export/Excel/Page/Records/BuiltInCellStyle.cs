/*
 * Represents one of the built-in cell styles as a BuiltInStyle value plus an outline level, and
 * converts between that pair and the style's text name. Name builds the text from styleNames,
 * whose positions must match the enum values. The string constructor parses such a name back into
 * the pair. The name cannot be assigned.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	#region BuiltInStyle
	internal sealed class BuiltInCellStyle : StyleBase
	{
		public BuiltInCellStyle(GrapeCity.SharpCells.Implementation.BuiltInStyle builtInStyle, byte level, CellFormat2 styleXf)
			: base(styleXf)
		{
			this.builtInStyle = builtInStyle;
			this.level = level;
		}

		/// <summary>
		/// Styles without an outline level use 0xFF as their level, the same value StringToLevel
		/// returns for names that are neither RowLevel nor ColLevel.
		/// </summary>
		public BuiltInCellStyle(GrapeCity.SharpCells.Implementation.BuiltInStyle builtInStyle, CellFormat2 styleXf)
			: this(builtInStyle, 0xFF, styleXf)
		{
		}

		public BuiltInCellStyle(string name, CellFormat2 styleXf)
			: base(styleXf)
		{
			builtInStyle = StringToBuiltInStyle(name);
			level = StringToLevel(name);
		}

		internal GrapeCity.SharpCells.Implementation.BuiltInStyle Style => builtInStyle;
		internal byte Level => level;
		public override string Name
		{
			get
			{
				// Only the two outline styles carry a level, and it is printed one-based, so a
				// stored level of 2 prints as "ColLevel_3".
				if (builtInStyle == GrapeCity.SharpCells.Implementation.BuiltInStyle.RowLevelN ||
					builtInStyle == GrapeCity.SharpCells.Implementation.BuiltInStyle.ColLevelN)
					return styleNames[(int)builtInStyle] + (level+1).ToString(System.Globalization.CultureInfo.InvariantCulture);
				else
					return styleNames[(int)builtInStyle];
			}
			set
			{
				// The name follows from the style and level, so setting it always throws
				// NotSupportedException.
				throw new NotSupportedException(
					string.Format(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.GetString("InvalidSet"), Name, GetType().FullName));
			}
		}

		/// Convert string representation of style template to its BuiltInStyle equivalent.
		/// Level value ignored.
		GrapeCity.SharpCells.Implementation.BuiltInStyle StringToBuiltInStyle(string name)
		{
			// The loop index doubles as the enum value, and the first entry that is a prefix of
			// the name wins. Array order therefore decides between entries where one name begins
			// with another, and a name matching no entry throws ArgumentException.
			for (byte i = 0; i < styleNames.Length; i++)
				if (name.StartsWith(styleNames[i]))
					return (GrapeCity.SharpCells.Implementation.BuiltInStyle)i;
			throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
				ResourceStrings.GetString("NotFound"), "Built-in style", name));
		}

		//Conver string representation of builtin style template to level value
		//return 0xff if name is not RowLevel or ColLevel
		byte StringToLevel(string name)
		{
			// The digits after the prefix are one-based and are shifted down by one, so
			// "RowLevel_1" parses to level 0, matching how Name prints it.
			if (name.StartsWith(styleNames[(int)GrapeCity.SharpCells.Implementation.BuiltInStyle.RowLevelN]))
				return (byte)(Byte.Parse(name.Substring(styleNames[(int)GrapeCity.SharpCells.Implementation.BuiltInStyle.RowLevelN].Length),
					System.Globalization.CultureInfo.InvariantCulture) - 1);
			else if (name.StartsWith(styleNames[(int)GrapeCity.SharpCells.Implementation.BuiltInStyle.ColLevelN]))
				return (byte)(Byte.Parse(name.Substring(styleNames[(int)GrapeCity.SharpCells.Implementation.BuiltInStyle.ColLevelN].Length),
					System.Globalization.CultureInfo.InvariantCulture) - 1);
			else
				return 0xFF;
		}

		#region Fields and Properties

		GrapeCity.SharpCells.Implementation.BuiltInStyle builtInStyle;
		byte level;
		/// <summary>
		/// Indexed by BuiltInStyle value; both Name and StringToBuiltInStyle depend on this order
		/// matching the enum.
		/// </summary>
		readonly static string[] styleNames =
			new string[]{BuiltInStyleParser.Normal, "RowLevel_", "ColLevel_",
							  BuiltInStyleParser.Comma, BuiltInStyleParser.Currency, BuiltInStyleParser.Percent,
							  BuiltInStyleParser.Comma0, BuiltInStyleParser.Currency0, "Hyperlink", "FollowedHyperlink"};
		#endregion
	}
	#endregion
}
