/*
 * Pairs a static content range with the report item that owns it, and answers every range-bound
 * and item-size query by reading the wrapped range. The owner is set once in the constructor and
 * is only readable from outside after that, while the wrapped range stays private.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal sealed class OwnedStaticContentRange : IStaticContentRange
    {
        private IStaticContentRange original;
        private IReportItem owner;

        /// <summary>
        /// Neither argument is checked, so a null original only fails later, when one of the
        /// forwarded properties is read.
        /// </summary>
        public OwnedStaticContentRange(IReportItem owner, IStaticContentRange original)
        {
            this.Owner = owner;
            this.Original = original;
        }

        private IStaticContentRange Original
        {
            get
            {
                return this.original;
            }
            set
            {
                this.original = value;
            }
        }

        public IReportItem Owner
        {
            get
            {
                return this.owner;
            }
            private set
            {
                this.owner = value;
            }
        }

        /// <summary>
        /// Each read goes to the wrapped range again rather than to a stored copy, so any change in
        /// its values shows through here.
        /// </summary>
        public float StartVertRange => this.Original.StartVertRange;

        public float EndVertRange => this.Original.EndVertRange;

        public float StartHorzRange => this.Original.StartHorzRange;

        public float EndHorzRange => this.Original.EndHorzRange;

        public bool CompleteItemHorizontally => this.Original.CompleteItemHorizontally;

        public bool CompleteItemVertically => this.Original.CompleteItemVertically;

        public int ItemWidth => this.Original.ItemWidth;

        public int ItemHeight => this.Original.ItemHeight;
    }
}
