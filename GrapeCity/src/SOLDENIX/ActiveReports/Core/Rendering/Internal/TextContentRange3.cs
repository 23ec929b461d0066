/*
 * Layout area that holds a slice of laid-out text copied from another text range, giving it its
 * own bounds and arrangement. The New factory and Fork choose between the plain type and a nested
 * interactive variant that adds a list of interactivity areas. Position data is stored only when
 * it differs from a whole, unclipped range, and the single-line flag is packed into the
 * arrangement bits.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class TextContentRange3 : LayoutArea, ITextContentRange
    {
        // _fi => (start, end, offset, width)
        private readonly int[] _fi;
        private IReportItem _o;
        private float _s;

        /// <summary>
        /// The interactive variant is chosen when the source owner is interactive, so the result
        /// starts with an empty interactivity list.
        /// </summary>
        public static TextContentRange3 New(int width, int height, Arrangement2 a, ITextContentRange source)
        {
            if (ReportItemExtensions2.IsInteractive(source.Owner))
            {
                return new InteractiveTextRange(width, height, a, source);
            }
            return new TextContentRange3(width, height, a, source);
        }

        protected TextContentRange3(int width, int height, Arrangement2 a, ITextContentRange source)
            : base(new Rect<int>(Point<int>.Origin, new Size<int>(width, height)), null, a)
        {
            Owner = source.Owner;
            IsSingleLine = source.IsSingleLine;
            // For an untouched range (start 0, end -1, offset 0, same width) no array is stored
            // and the getters below return those same defaults; any difference stores all four
            // source values.
            if (width != source.Width ||
                source.HorizontalOffset != 0 ||
                source.StartPosition != 0 ||
                source.EndPosition >= 0)
            {
                _fi = new[] { source.StartPosition, source.EndPosition, source.HorizontalOffset, source.Width };
            }
            ScaleX = source.ScaleX;
        }

        public override string ToString()
        {
            return string.Format("Text '{0}, {1}'", Text, base.ToString());
        }

        /// <summary>
        /// Copies this range at the same size and of the same kind, then makes the given text box
        /// its owner; an interactive fork gets a new, empty interactivity list.
        /// </summary>
        public TextContentRange3 Fork(ITextItem textBox)
        {
            var this_ = (ILayoutItem)this;
            var fork = this is InteractiveTextRange
                ? (TextContentRange3)new InteractiveTextRange(this_.Width, this_.Height, Arrangement, this)
                : new TextContentRange3(this_.Width, this_.Height, Arrangement, this);
            fork.Owner = textBox;
            return fork;
        }

        public IReportItem Owner
        {
            get => _o;
            private set => _o = value;
        }

        public int StartPosition => _fi?[0] ?? 0;
 
        public int EndPosition => _fi?[1] ?? -1;

        public int HorizontalOffset => _fi?[2] ?? 0;

        /// <summary>
        /// Stored in Data1 of the arrangement bits as 1 or 0.
        /// </summary>
        public bool IsSingleLine { get => ArrangementBits.Data1 == 1; private set => ArrangementBits.Data1 = (byte) (value ? 1 : 0); }

        public float ScaleX { get => _s; private set => _s = value; }

        public virtual string Text
        {
            get => TextContentRange2.GetText(this);
        }

        /// <summary>
        /// Falls back to the area's own bounds width when no position data was stored.
        /// </summary>
        int ITextContentRange.Width => _fi?[3] ?? Bounds.Width;

        int ITextContentRange.Height => Bounds.Height;

        /// <summary>
        /// The setter ignores its value, so the range always reports itself.
        /// </summary>
        public override IContentRange ContentRange { get => this; set { } }

        public override System.Collections.Generic.IReadOnlyList<ILayoutArea> Children => ItemCollectionExtensions.Empty<ILayoutArea>();

        internal override void SetChildren<T0>(System.Collections.Generic.IEnumerable<T0> data)
        {
            throw new System.NotSupportedException();
        }

        private class InteractiveTextRange : TextContentRange3
        {
            private readonly System.Collections.Generic.IList<InteractiveArea> _ia;
            public InteractiveTextRange(int width, int height, Arrangement2 a, ITextContentRange source)
                : base(width, height, a, source)
            {
                _ia = new System.Collections.Generic.List<InteractiveArea>();
            }

            public override bool IsInteractive { get => true; }

            public override System.Collections.Generic.IList<InteractiveArea> InteractivityAreas { get => _ia; }
        }
    }
}
