/*
 * Leaves every backdrop, line and text style unchanged, so callers can use it in place of
 * MonochromeMapper when no black-and-white mapping is wanted.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
	using GrapeCity.ActiveReports.Chart.Graphics;

	internal class PassThroughMonochromeMapper : IStyleApplier
	{
		/// <summary>
		/// The private constructor forces use of the single shared Instance.
		/// </summary>
		private PassThroughMonochromeMapper()
		{
		}

		public static IStyleApplier Instance
		{
			get
			{
				return instance;
			}
		}

		public Backdrop ApplyStyle(Backdrop backdrop, bool distinguish)
		{
			return backdrop;
		}

		public Line ApplyStyle(Line line, bool distinguish)
		{
			return line;
		}

		public TextStyle ApplyStyle(TextStyle textStyle, bool distinguish)
		{
			return textStyle;
		}

		/// <summary>
		/// Does nothing, because this class holds no cached state.
		/// </summary>
		public void Reset()
		{
		}

		static PassThroughMonochromeMapper instance = new PassThroughMonochromeMapper();
	}
}
