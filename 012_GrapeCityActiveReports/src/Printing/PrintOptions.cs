using GrapeCity.ActiveReports.Document.Drawing;
using System.Drawing;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Defines the advanced options for printing.
    /// </summary>
    public sealed class PrintOptions
    {
        /// <summary>
        /// Private so instances come only from CreateDefault; Margin starts as empty, not null.
        /// </summary>
        private PrintOptions()
        {
            Margin = Margin.Empty;
        }

        /// <summary>
        /// Creates a default <see cref="PrintOptions"/> instance.
        /// </summary>
        /// <returns>An instance of <see cref="PrintOptions"/> with default settings.</returns>
        public static PrintOptions CreateDefault()
        {
            // The defaults place two pages on each sheet and use an empty watermark title.
            return new PrintOptions
            {
                AutoRotate = false,
                PageOrder = PageOrder.Horizontal,
                PageScaling = PageScaling.None,
                PagesPerSheet = 2,
                PrintPageBorder = false,
                Watermark = new WatermarkOptions
                {
                    Angle = 45F,
                    Color = Color.Gray,
                    Font = new Font("Arial", 72F),
                    Title = ""
                }
            };
        }

        /// <summary>
        /// Gets or sets the page content scaling mode.
        /// </summary>
        public PageScaling PageScaling { get; set; }

        /// <summary>
        /// Gets or sets the number of the pages per 1 printed sheet.
        /// </summary>
        public int PagesPerSheet { get; set; }

        /// <summary>
        /// Gets or sets the order of placing pages on a single sheet of paper.
        /// </summary>
        public PageOrder PageOrder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not to draw a border around the page.
        /// </summary>
        public bool PrintPageBorder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the pages orientation can be changed automatically.
        /// </summary>
        public bool AutoRotate { get; set; }

        /// <summary>
        /// Gets or sets the print margins.
        /// </summary>
        public Margin? Margin { get; set; }

        /// <summary>
        /// True only when Margin is non-null and at least one side is positive; zero or negative
        /// sides count as no margin.
        /// </summary>
        public bool IsMarginExist
        {
            get
            {
                if (Margin != null)
                    return (Margin.Left > 0 || Margin.Right > 0 || Margin.Top > 0 || Margin.Bottom > 0);
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the watermark options.
        /// </summary>
        public WatermarkOptions? Watermark { get; set; }
    }

    /// <summary>
    /// Defines the watermark settings.
    /// </summary>
    public sealed class WatermarkOptions
    {
        /// <summary>
        /// Gets or sets the text of a watermark.
        /// </summary>
        public string? Title { get; set; }

        /// <summary>
        /// Gets or sets the watermark font.
        /// </summary>
        public Font? Font { get; set; }

        /// <summary>
        /// Gets or sets the watermark text color.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the angle between the text direction and the Ox axis.
        /// </summary>
        public float Angle { get; set; }

        /// <summary>
        /// Gets or sets whether the watermark is printed over the text.
        /// </summary>
        public bool DrawOver { get; set; } = true;
    }
}
