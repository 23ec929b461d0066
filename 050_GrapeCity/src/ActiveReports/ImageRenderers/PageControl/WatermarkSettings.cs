namespace GrapeCity.ActiveReports.ImageRenderers.PageControl
{
    /// <summary>
    /// The class WatermarkSettings used to specify watermark properties.
    /// </summary>
    public class WatermarkSettings
    {
        /// <summary>
        /// Color and Font have no DefaultValue attribute, so the constructor gives them their
        /// defaults. The attributes on the other properties do not set values: Title starts null,
        /// Angle 0 and PrintOnly false.
        /// </summary>
        public WatermarkSettings()
        {
            this.Font = new GrapeCity.ActiveReports.Drawing.FontInfo("Arial", 20);
            this.Color = System.Drawing.Color.Gray;
        }
        /// <summary>
        /// Gets or sets the watermark title text.
        /// </summary>
        [System.ComponentModel.DefaultValue(default(string))]
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets The watermark angle of rotation in degrees.
        /// </summary>
        /// <remarks>
        /// The angle of rotation specified in degrees.
        /// </remarks>
        [System.ComponentModel.DefaultValue(0)]
        public float Angle { get; set; }
        /// <summary>
        /// Gets or sets the watermark text color.
        /// </summary>
        /// <remarks>
        /// The color of watermark text.
        /// </remarks>
        public System.Drawing.Color Color { get; set; }
        /// <summary>
        /// Gets or sets the font of watermark text.
        /// </summary>
        public GrapeCity.ActiveReports.Drawing.FontInfo Font { get; set; }
        /// <summary>
        /// Gets or sets the print only visibility. 
        /// </summary>
        /// <remarks>
        /// If it is true, the watermark will be drawn when printing; 
        /// otherwise - it will not be visible on the pages at all.
        /// </remarks>
        public bool PrintOnly { get; set; }
    }
}
