using System.Drawing;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Contains a whole graphic state for TextBox captured at the first step of text generation process
	/// </summary>
	public sealed class RenderState
	{
		internal RenderState()
		{
			ForeColor = Color.Black;
			BackColor = Color.White;
			// -1 means no font index has been chosen yet.
			CurrentFontIndex = -1;
			PenThickness = 1;
			WrapMode = WrapMode.NoWrap;
			EnableKinsoku =	true;
			TextAngle = 0;
			TextAlignment = TextAlignment.Left;
			RightToLeft = false;
			VerticalTextAlignment = VerticalTextAlignment.Top;
			VerticalText = false;
			BackStyleTransparent = false;
			PenStyleTransparent = false;
			PenStyle = PenStyles.Solid;
			CharacterSpacing	= 0;
			ScaleX = 1.0f;
			LineSpacing = 0;
			TextJustify = TextJustify.Auto;
			Padding = PaddingEx.Empty;
			TextRenderingHint = TextRenderHint.None;
			// Starts as an empty array, not null, so readers can enumerate TabStops without a null
			// check.
			TabStops = new TabStopsItem.TabStop[0];
			Font = null;
		}
		/// <summary>
		/// CurrentClippingRect
		/// </summary>
		public readonly ClippingStack ClippingStack = new ClippingStack();


		public bool VerticalText;//textbox
		public Color ForeColor;//textbox
		public Color BackColor;//textbox
		public int CurrentFontIndex;//textbox
		public short PenThickness;//line,ellipse,barcode,rect,textbox,picture,subreport 
		public WrapMode WrapMode;//textbox
		public bool EnableKinsoku;//textbox
		public int TextAngle;//textbox
		/// <summary>
		/// Indicates horizontal text alignment
		/// </summary>
		public TextAlignment TextAlignment;//textbox
		public bool RightToLeft;//textbox
		public VerticalTextAlignment VerticalTextAlignment;//textbox
		public TextJustify TextJustify;
		public bool BackStyleTransparent;//textbox
		public bool PenStyleTransparent;//line,ellipse,rect,textbox
		public Font Font;//textbox
		public PenStyles PenStyle;
		/// <summary>
		/// Gets or sets the spacing (tracking) between characters
		/// </summary>
		public float CharacterSpacing;//textbox
		/// <summary>
		/// Horizontal scale factor
		/// </summary>
		public float ScaleX; //textbox
		/// <summary>
		/// Gets or sets the distance between lines, in twips.
		/// </summary>
		public float LineSpacing;//textbox
		public PaddingEx Padding;//textbox
		/// <summary>
		/// Gets or sets the text rendering hint for the text.
		/// </summary>
		public TextRenderHint TextRenderingHint;//textbox
		/// <summary>
		/// Gets or sets the collection of tab stops.
		/// </summary>
		public TabStopsItem.TabStop[] TabStops;//textbox

		/// <summary>
		/// Returns a copy of the current RenderState object
		/// </summary>
		/// <returns></returns>
		public RenderState Clone()
		{
			// Font and Padding are assigned as they stand, not deep-copied; only TabStops gets its
			// own array.
			var result = new RenderState
				{
					VerticalText = VerticalText,
					ForeColor = ForeColor,
					BackColor = BackColor,
					CurrentFontIndex = CurrentFontIndex,
					PenThickness = PenThickness,
					WrapMode = WrapMode,
					EnableKinsoku = EnableKinsoku,
					TextAngle = TextAngle,
					TextAlignment = TextAlignment,
					RightToLeft = RightToLeft,
					VerticalTextAlignment = VerticalTextAlignment,
					BackStyleTransparent = BackStyleTransparent,
					PenStyleTransparent = PenStyleTransparent,
					PenStyle = PenStyle,
					CharacterSpacing = CharacterSpacing,
					ScaleX = ScaleX,
					LineSpacing = LineSpacing,
					TextJustify = TextJustify,
					Padding = Padding,
					TextRenderingHint = TextRenderingHint,
					TabStops = new TabStopsItem.TabStop[0],
					Font = Font,
				};
			// TabStops is a public field and may have been set to null; in that case the clone
			// keeps the empty array from the initializer.
			if (TabStops != null)
				result.TabStops = (TabStopsItem.TabStop[])TabStops.Clone();
			return result;
		}
	}
}
