/*
 * A mutable record of one piece of a cross-section drawing on a page: its vertical span from Start
 * to End and its X position in page coordinates, plus a DrawInstanceState. SectionLineBase creates
 * and advances these records, and the renderers read them.
 */
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class DrawInstance
    {
        private float _start;
        private float _end;
        private float _x;
        private DrawInstanceState _drawState;

        public float Start
        {
            get => _start;
            set => _start = value;
        }

        public float End
        {
            get => _end;
            set => _end = value;
        }

        public float X
        {
            get => _x;
            set => _x = value;
        }

        public DrawInstanceState State
        {
            get => _drawState;
            set => _drawState = value;
        }
    }
}
