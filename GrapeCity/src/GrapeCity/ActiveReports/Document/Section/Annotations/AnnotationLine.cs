using System.Drawing;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Core.Document.Support;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using StringFormat = GrapeCity.ActiveReports.Document.Drawing.StringFormat;
using StringAlignment = GrapeCity.ActiveReports.Document.Drawing.StringAlignment;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	/// Provides functionality that draw a line with optional text on the report.
	/// </summary>
	[ToolboxItem(false), ResourceDescription("Desc_AnnotationLine")]
	public sealed class AnnotationLine : Annotation
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the AnnotationLine class.
		/// </summary>
		public AnnotationLine() : base(new BorderRectangle())
		{
			// The box border is made transparent so only the line itself shows; LineColor controls
			// how the line looks.
			Border.Color = Color.Transparent;
			textValue = string.Empty;
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets the border of the annotation box.
		/// </summary>
		[Browsable(false)]
		public override Border Border { get { return base.Border; } }
		/// <summary>
		/// Gets the border color of the annotation box.
		/// </summary>
		[Browsable(false)]
		public override Color Color { get { return base.Color;} }
		/// <summary>
		/// Gets or sets a boolean value that indicates whether or not
		/// to fill the arrow caps if they are displayed
		/// </summary>
		[Category("Appearance"), Label("Fill Arrow Caps")]
		public bool FillArrowCaps
		{
			get { return fillArrows; }
			set
			{
				// Unlike the other setters, this raises no PropertyChanged, so listeners do not
				// see changes to FillArrowCaps.
				if (fillArrows != value)
				{
					fillArrows = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets a value indicating the width of the AnnotationLine
		/// </summary>
		public override float Width
		{
			get { return base.Width; }
			set
			{
				// Shrinking Width below TextWidth clamps the text width first. For example, with
				// TextWidth 0.6 and Width set to 0.4, TextWidth becomes 0.4.
				if (TextWidth > value)
				{
					textWidthValue = value;
					OnPropertyChanged("TextWidth");
				}
				base.Width = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating where along the Y plane the line
		/// will be drawn.  The options are Annotation.LinePlacement.{ Top, Middle, Bottom }.
		/// </summary>
		[Category("Appearance"), Label("Line location")]
		public LinePlacement LineLocation
		{
			get { return verticalLinePlacement; }
			set
			{
				if (verticalLinePlacement != value)
				{
					verticalLinePlacement = value;
					OnPropertyChanged("LineLocation");
				}
			}
		}

		/// <summary>
		/// Gets or sets the style for drawing the line
		/// </summary>
		[Category("Appearance"), Label("Dash style")]
		public DashStyle DashStyle
		{
			get { return lineDashStyle; }
			set
			{
				if (lineDashStyle != value)
				{
					lineDashStyle = value;
					OnPropertyChanged("DashStyle");
				}
			}
		}

		/// <summary>
		/// Gets or sets the cap at both ends of the line
		/// </summary>
		[Category("Appearance"), Label("Dash cap")]
		public DashCap DashCap
		{
			get { return lineDashCap; }
			set
			{
				if (lineDashCap != value)
				{
					lineDashCap = value;
					OnPropertyChanged("DashCap");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the AnnotationLine has
		/// an arrow cap on one or both sides.  The options are
		/// Annotation.ShowArrowCap.{ LeftOnly, RightOnly, LeftRight, None }
		/// </summary>
		[Category("Appearance"), Label("Show arrow caps")]
		public ShowArrowCap ShowArrowCaps
		{
			get { return arrowCapsShow; }
			set
			{
				if (arrowCapsShow != value)
				{
					arrowCapsShow = value;
					OnPropertyChanged("ShowArrowCaps");
				}
			}
		}

		/// <summary>
		/// Gets or sets the height of the arrow cap
		/// </summary>
		[Category("Appearance"), Label("Arrow cap height")]
		public float ArrowCapHeight
		{
			get { return arrowHeight; }
			set
			{
				if (arrowHeight != value)
				{
					arrowHeight = value;
					OnPropertyChanged("ArrowCapHeight");
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the arrow cap
		/// </summary>
		[Category("Appearance"), Label("Arrow cap width")]
		public float ArrowCapWidth
		{
			get { return arrowWidth; }
			set
			{
				if (arrowWidth != value)
				{
					arrowWidth = value;
					OnPropertyChanged("ArrowCapWidth");
				}
			}
		}

		/// <summary>
		/// Gets or sets the text contents of the annotation.
		/// </summary>
		[Category("Data")]
		public string Text
		{
			get { return textValue; }
			set
			{
				if (string.Compare(textValue, value) != 0)
				{
					textValue = value;
					OnPropertyChanged("Text");
				}
			}
		}

		/// <summary>
		/// Gets or sets the width in relation to the length of the text
		/// </summary>
		/// <remarks>
		/// The width is assumed to start at x = 0.  If you had a string of 
		/// length 10.0 and a width value of 6.0, it would only display the 
		/// first 6 inches of the string.
		/// </remarks>
		[Category("Appearance"), Label("Text width")]
		public float TextWidth
		{
			get { return textWidthValue; }
			set
			{
				// A value within Width is taken as given. A larger one grows Width too, for
				// example 3 with Width 2 sets both to 3.
				if ((textWidthValue != value) && (value <= Width))
				{
					textWidthValue = value;
					OnPropertyChanged("TextWidth");
				}
				else if (value > Width && value < 10000)
				{
					textWidthValue = value;
					OnPropertyChanged("TextWidth");
					// The Width setter sees TextWidth already equal to the value, so it does not
					// clamp again.
					Width = value; 
					OnPropertyChanged("Width");
				}
			}
		}

		/// <summary>
		/// Font for the text
		/// </summary>
		[Category("Appearance")]
		public Font Font
		{
			get { return fontValue; }
			set
			{
				if (fontValue != value)
				{
					fontValue = value;
					OnPropertyChanged("Font");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the text in this annotation.
		/// </summary>
		[Category("Appearance"), Label("Text color")]
		public Color TextColor
		{
			get { return colorText; }
			set
			{
				if(colorText != value)
				{
					colorText = value;
					OnPropertyChanged("TextColor");
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the line
		/// </summary>
		[Category("Appearance"), Label("Line color")]
		public Color LineColor
		{
			get { return colorLine; }
			set
			{
				if(colorLine != value)
				{
					colorLine = value;
					OnPropertyChanged("LineColor");
				}
			}
		}

		/// <summary>
		/// Gets the annotation's justification properties
		/// </summary>
		[Browsable(false)]
		public StringFormat Format
		{
			get { return format; }
		}

		/// <summary>
		/// Gets or sets the transparency of the color of the line
		/// </summary>
		public override int Alpha
		{
			get { return colorLine.A; }
			set
			{
				// Only the line color's alpha changes; text color and border stay as they are.
				colorLine = Color.FromArgb( value, colorLine.R, colorLine.G, colorLine.B );
			}
		}

		/// <summary>
		/// Gets or sets the width of the line in this annotation.
		/// </summary>
		[Category("Appearance"), Label("Line width")]
		public float LineWidth
		{
			get { return _widthLine; }
			set
			{
				// Values outside the open range 0 to 1000 are dropped without an error, so the
				// previous width stays.
				if(value>0 && value<1000)
					if (_widthLine != value)
					{
						_widthLine = value;
						OnPropertyChanged("LineWidth");
					}
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the text based on an enumerated <c>StringAlignment</c>.
		/// </summary>
		[Category("Appearance"), Label("Text alignment")]
		public StringAlignment TextAlignment
		{
			get { return format.Alignment; }
			set
			{
				if (format.Alignment != value)
				{
					format.Alignment = value;
					OnPropertyChanged("TextAlignment");
				}
			}
		}

		/// <summary>
		/// The location of the line along a traverse line of the annotation
		/// </summary>
		public enum LinePlacement
		{
			/// <summary>
			/// Display the annotation horizontal line near the top of a vertically traveran line
			/// </summary>
			Top,
			/// <summary>
			/// Display the annotation horizontal line in the middle of vertically traveran line
			/// </summary>
			Middle,		
			/// <summary>
			/// Display the annotation horizontal line near the bottom of a vertically traveran line
			/// </summary>
			Bottom
		};

		/// <summary>
		/// Nutrality to use when drawing arrow caps on AnnotationLine
		/// </summary>
		public enum ShowArrowCap
		{
			/// <summary>
			/// Show an arrow cap on the left hand side (eg RightArrow = false)
			/// </summary>
			LeftOnly, 
			/// <summary>
			/// Show an arrow cap on the right hand side (eg RightArrow = true)
			/// </summary>
			RightOnly, 
			/// <summary>
			/// Show an arrow cap on both sides
			/// </summary>
			LeftRight, 
			/// <summary>
			/// Do not show any arrow caps
			/// </summary>
			None
		}

		#endregion
		#region Variables
		/// <summary>
		/// Color of the text in this annotation.
		/// </summary>
		private Color colorText = Color.Black;
		/// <summary>
		/// Text string to display in the annotation.
		/// </summary>
		private string textValue;
		/// <summary>
		/// Color of the line to display in the annotation.
		/// </summary>
		private Color colorLine = Color.Red;
		/// <summary>
		/// Width of the line to display in the annotation.
		/// </summary>
		private float _widthLine = 1f;
		/// <summary>
		/// Width of the text to be displayed.
		/// </summary>
		private float textWidthValue = 0.6f;
		/// <summary>
		/// The height of the arrow cap (in inches)
		/// </summary>
		private float arrowHeight = 4f;
		/// <summary>
		/// The width of the arrow cap (in inches)
		/// </summary>
		private float arrowWidth = 4f;
		/// <summary>
		/// The font to use for the text string.
		/// </summary>
		private Font fontValue = new Font("Arial", 12); 
		/// <summary>
		/// Format of the text based on an enumerated <c>StringAlignment</c>.
		/// </summary>
		private StringFormat format = new StringFormat();
		/// <summary>
		/// On which vertical plane is the AnnotationLine drawn on.
		/// </summary>
		private AnnotationLine.LinePlacement verticalLinePlacement;
		/// <summary>
		/// The style of dashes to use for the line
		/// </summary>
		private DashStyle lineDashStyle;
		/// <summary>
		/// The style of the cap at the end of a dash. (line segment)
		/// </summary>
		private DashCap lineDashCap;
		/// <summary>
		/// Indicates where to show the arrow.
		/// </summary>
		private ShowArrowCap arrowCapsShow = ShowArrowCap.None;
		/// <summary>
		/// Indicates whether or not to draw the arrow caps with fill or just
		/// the lines that make up the arrows
		/// </summary>
		private bool fillArrows = true;
		private const int MaxTextWidth = 10000;
		#endregion

		#region Save and Load
		/// <summary>
		/// The layout is base data, then text, font, text color, two alignments, line color,
		/// placement, line width, text width, dash style, dash cap, cap height, cap width, cap mode
		/// and fill flag. Load must read it in this same order.
		/// </summary>
		internal override void Save( BinaryWriter writer, short version )
		{
			base.Save( writer, version );
			writer.Write( textValue ?? string.Empty );
			FontRecord fontData = new FontRecord( fontValue );
			fontData.Save( writer, version );
			writer.Write( colorText.ToArgb() );
			writer.Write( (int) format.Alignment );
			writer.Write( (int) format.LineAlignment );
			writer.Write( LineColor.ToArgb() );
			writer.Write( (int) LineLocation );
			writer.Write( LineWidth );
			writer.Write( TextWidth );
			writer.Write( (int) DashStyle );
			writer.Write( (int) DashCap );
			writer.Write( ArrowCapHeight );
			writer.Write( ArrowCapWidth );
			writer.Write( (int) ShowArrowCaps );
			writer.Write( FillArrowCaps );
		}

		internal override void Load( BinaryReader reader, short version )
		{
			base.Load( reader, version );
			textValue = reader.ReadString();
			FontRecord fontData = FontRecord.Load( reader, version );
			fontValue = fontData.ToFont();
			colorText = ReadColor( reader );
			format.Alignment = (StringAlignment) reader.ReadInt32();
			format.LineAlignment = (StringAlignment) reader.ReadInt32();
			// Load goes through the public setters, so their checks apply. A line width outside 0
			// to 1000, or a text width of 10000 or more, keeps the default.
			LineColor = ReadColor( reader );
			LineLocation = (AnnotationLine.LinePlacement) reader.ReadInt32();
			LineWidth = reader.ReadSingle();
			// TextWidth is read after the base Width has been restored, so a stored text width
			// larger than it grows Width again.
			TextWidth = reader.ReadSingle();
			DashStyle = (DashStyle) reader.ReadInt32();
			DashCap = (DashCap) reader.ReadInt32();
			ArrowCapHeight = reader.ReadSingle();
			ArrowCapWidth = reader.ReadSingle();
			ShowArrowCaps = (ShowArrowCap) reader.ReadInt32();
			FillArrowCaps = reader.ReadBoolean();
		}
		#endregion
	}
}
