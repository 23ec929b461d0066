/*
 * Text export settings: horizontal paddings, character cell size in twips, and line ending, by
 * default the platform newline.
 */
using System;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
    public class TxtSettings
    {
        public PaddingsType HorizontalPaddings;

        public int CharWidthInTwips = 120;
        public int CharHeightInTwips = 257;
        public string LineEnding = Environment.NewLine;
    }
}
