/*
 * Describes one condition of a conditional format: up to two formulas, a type and an operator,
 * plus border, interior and font settings for when it holds. The three settings objects are
 * created on first access and then reused, so reading one of those properties also creates it.
 */
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	using BorderLineStyle = GrapeCity.SharpCells.BorderLineStyle;
	internal class FormatCondition2
	{
		private Formula2 formula1;
		private Formula2 formula2;
		private FormatConditionType type;
		private FormatConditionOperator condOperator;
		private BorderSettings borders;
		private InteriorSettings interior;
		private FontSettings font;

		public FormatCondition2()
		{
		}

		public BorderSettings Borders => borders ?? (borders = new BorderSettings());

	    public InteriorSettings Interior => interior ?? (interior = new InteriorSettings());

	    public FormatCondition2.FontSettings Font => font ?? (font = new FormatCondition2.FontSettings());

	    public Formula2 Formula1
		{
			get
			{
				return formula1;
			}
			set
			{
				formula1 = value;
			}
		}

		public Formula2 Formula2
		{
			get
			{
				return formula2;
			}
			set
			{
				formula2 = value;
			}
		}

		public FormatConditionType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public FormatConditionOperator CondOperator
		{
			get
			{
				return condOperator;
			}
			set
			{
				condOperator = value;
			}
		}

		internal class BorderSettings
		{
			/// <summary>
			/// Each instance clones the shared all-zero defaults, so it gets four colors and four
			/// styles of its own. The static arrays are initialized before any instance exists, so
			/// their later position in the class does not matter.
			/// </summary>
			private int[] borderColors = (int[])defaultColors.Clone();
			private static int[] defaultColors = new int[4];
			private BorderLineStyle[] borderStyles = (BorderLineStyle[])defaultStyles.Clone();
			private static BorderLineStyle[] defaultStyles = new BorderLineStyle[4];

			/// <summary>
			/// The arrays are returned directly, so callers change the settings by writing into
			/// them.
			/// </summary>
			public int[] BorderColors => borderColors;

		    public BorderLineStyle[] BorderStyles => borderStyles;
		}

		internal class InteriorSettings
		{
			private int patternColorIndex;
			private int colorIndex;
			/// <summary>
			/// Pattern starts at Automatic, while both color indices start at zero.
			/// </summary>
			private Pattern pattern = Pattern.Automatic;

			public int PatternColorIndex
			{
				get
				{
					return patternColorIndex;
				}
				set
				{
					patternColorIndex = value;
				}
			}

			public int ColorIndex
			{
				get
				{
					return colorIndex;
				}
				set
				{
					colorIndex = value;
				}
			}

			public Pattern Pattern
			{
				get
				{
					return pattern;
				}
				set
				{
					pattern = value;
				}
			}
		}

		internal class FontSettings
		{
			private int size;
			private bool italic;
			private bool cancellation;
			/// <summary>
			/// Weight starts at 400, while every other font setting starts at zero, false or the
			/// enum's zero value.
			/// </summary>
			private int weight = 400;
			private CfEscapement escapement;
			private UnderlineStyle underline;
			private int colorIndex;

			public CfEscapement Escapement
			{
				get
				{
					return escapement;
				}
				set
				{
					escapement = value;
				}
			}

			public int Size
			{
				get
				{
					return size;
				}
				set
				{
					size = value;
				}
			}

			public bool Italic
			{
				get
				{
					return italic;
				}
				set
				{
					italic = value;
				}
			}

			public bool Cancellation
			{
				get
				{
					return cancellation;
				}
				set
				{
					cancellation = value;
				}
			}

			public int Weight
			{
				get
				{
					return weight;
				}
				set
				{
					weight = value;
				}
			}

			public UnderlineStyle Underline
			{
				get
				{
					return underline;
				}
				set
				{
					underline = value;
				}
			}

			public int ColorIndex
			{
				get
				{
					return colorIndex;
				}
				set
				{
					colorIndex = value;
				}
			}

			/// <summary>
			/// Selects normal, superscript or subscript text for the condition's font.
			/// </summary>
			public enum CfEscapement
			{
				None,
				Superscript,
				Subscript
			}
		}
	}
}
