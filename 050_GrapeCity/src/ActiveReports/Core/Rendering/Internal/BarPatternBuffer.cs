/*
 * Turns the digit strings produced by barcode symbology encoders into an ordered list of bar,
 * module and caption items that a renderer later walks through Items. Each AppendPattern method
 * checks that every character of its input is in its own range before appending anything, so a
 * rejected string returns false and leaves the buffer unchanged. Two of the formats alternate
 * black and white and keep their colour in fields across calls. Label characters pile up in a text
 * buffer and are emitted as a CaptionItem when a guard bar starts or when RenderComplete runs, and
 * CaptionStartItem marks where a guard bar ends.
 */
using System.Collections;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class BarPatternBuffer : IBarPatternWriter
    {
        private readonly IList<BufferItem> _buffer = new List<BufferItem>();
        private readonly StringBuilder _charBuf = new StringBuilder();
        /// <summary>
        /// Colour of the next bar for AppendPattern93; it carries over between calls, so
        /// consecutive fragments keep alternating instead of restarting on black.
        /// </summary>
        private bool _startBlack = true;
        /// <summary>
        /// Separate alternation state for AppendPattern412, so mixing the two formats does not
        /// disturb either sequence.
        /// </summary>
        private bool _startBlack2 = true;
        /// <summary>
        /// Current guard-bar flag, stamped onto every BarItem created while it is set; changed only
        /// through GuardBar.
        /// </summary>
        private bool _guardBar;

        public abstract class BufferItem
        {
            /// <summary>
            /// Returns this item's horizontal extent, looked up in or derived from the caller's
            /// width table; the table must be long enough for the indexes used (up to 3 for pattern
            /// 93, up to 4 for pattern 412).
            /// </summary>
            public abstract float GetWidth(float[] widths);
        }

        public class BarItem : BufferItem
        {
            private const int DEFAULT_MAX_WIDTH = 4;

            private readonly int _widthIndex;
            public bool Black { get; private set; }
            public bool IsGuardbar { get; private set; }

            public BarItem(int widthIndex, bool isBlack, bool guardBar)
                : this(widthIndex, isBlack, guardBar, DEFAULT_MAX_WIDTH) { }

            public BarItem(int widthIndex, bool isBlack, bool guardBar, int maxWidth)
            {
                _widthIndex = widthIndex;
                Black = isBlack;
                IsGuardbar = guardBar;
            }

            public sealed override float GetWidth(float[] widths)
            {
                return widths[_widthIndex];
            }
        }

        public class BarItemS2 : BufferItem
        {
            public bool Tall { get; private set; }

            public BarItemS2(bool tall)
            {
                Tall = tall;
            }

            public override float GetWidth(float[] widths)
            {
                // A tall/short module always spans the first two table widths together, whatever
                // its height.
                return widths[0] + widths[1];
            }
        }

        public class BarItemS4 : BufferItem
        {
            public int Code { get; private set; }

            public BarItemS4(int code)
            {
                Code = code;
            }

            public override float GetWidth(float[] widths)
            {
                // Always twice the first table width, regardless of Code.
                return 2 * widths[0];
            }
        }

        public class CaptionItem : BufferItem
        {
            public string Caption { get; private set; }

            public CaptionItem(string caption)
            {
                Caption = caption;
            }

            /// <summary>
            /// Captions and caption markers take no horizontal space, so summing widths over Items
            /// gives only the bar length.
            /// </summary>
            public override float GetWidth(float[] widths)
            {
                return 0;
            }
        }

        public class CaptionStartItem : BufferItem
        {
            public override float GetWidth(float[] widths)
            {
                return 0;
            }
        }

        public bool AppendPattern505(string data505)
        {
            bool all = data505.All(a => a >= '0' && a <= '8');
            if (!all) return false;
            // Table indexed by digit: digits 0-3 and 4-7 give the same width indexes 0-3, and
            // digit 8 gives 3; for example '6' becomes width index 1, black because it is at least
            // '4'.
            int[] widths = new int[] { 0, 1, 2, 3, 0, 0, 1, 2, 3 };
            AppendBarItems(data505.Select(a => new BarItem(widths[a - '0'], a >= '4', _guardBar)));
            return true;
        }

        private void AppendBarItems(IEnumerable a)
        {
            foreach (BufferItem b in a)
            {
                this._buffer.Add(b);
            }
        }

        public bool AppendPattern93(string data93)
        {
            bool all = data93.All(a => a >= '1' && a <= '4');
            if (!all) return false;
            // Example: with _startBlack true, "213" adds width indexes 1, 0, 2 as black, white,
            // black and leaves _startBlack false for the next call.
            bool black = _startBlack;
            foreach (char ch in data93)
            {
                var i = new BarItem(ch - '1', black, _guardBar);
                this._buffer.Add(i);
                black = !black;
            }
            _startBlack = black;
            return true;
        }

        public bool AppendPattern412(string data412)
        {
            bool all = data412.All(a => a >= '1' && a <= '5');
            if (!all) return false;
            bool black = _startBlack2;
            foreach (char ch in data412)
            {
                var i = new BarItem(ch - '1', black, _guardBar, 5);
                this._buffer.Add(i);
                black = !black;
            }
            _startBlack2 = black;
            return true;
        }

        public bool AppendPatternS(string dataS)
        {
            bool all = dataS.All(a => a == '0' || a == '1');
            if (!all) return false;
            // Every module has width index 1; only its colour varies, black for '1'.
            AppendBarItems(dataS.Select(Ins));
            return true;
        }

        public void GuardBar(bool startEnd)
        {
            // Repeating the same state is a no-op, so no empty caption marker is added twice.
            if (_guardBar == startEnd) return;
            _guardBar = startEnd;
            if (startEnd)
            {
                // Entering a guard bar flushes any pending label text, so captions are inserted
                // between guard regions in reading order.
                AppendCaptionIfExists();
            }
            else
            {
                _buffer.Add(new CaptionStartItem());
            }
        }

        private void AppendCaptionIfExists()
        {
            if (_charBuf.Length > 0)
            {
                _buffer.Add(new CaptionItem(_charBuf.ToString()));
                // Clearing the builder keeps text already emitted from being repeated in the next
                // caption.
                _charBuf.Remove(0, _charBuf.Length);
            }
        }

        public bool AppendPatternS2(string dataS2)
        {
            bool all = dataS2.All(a => a == '0' || a == '1');
            if (!all) return false;

            AppendBarItems(dataS2.Select(a => new BarItemS2(a == '1')));
            return true;
        }

        private BarItem Ins(char a)
        {
            return new BarItem(1, a == '1', _guardBar);
        }

        public bool AppendPatternS4(string dataS4)
        {
            bool all = dataS4.All(a => (a >= '0' && a <= '3'));
            if (!all) return false;
            AppendBarItems(dataS4.Select(a => new BarItemS4(a - '0')));
            return true;
        }

        public System.Collections.Generic.IEnumerable<BufferItem> Items
        {
            get
            {
                // Returns a LINQ view over the live list rather than the list itself, so callers
                // cannot add to it and later appends show up on the next enumeration.
                return _buffer.Where(a => true);
            }
        }

        public void AppendLabel(char ch)
        {
            _charBuf.Append(ch);
        }

        public void AppendChecksumLabel(char ch)
        {
            // Checksum characters join the same caption text as ordinary label characters.
            this.AppendLabel(ch);
        }

        public void RenderComplete()
        {
            // Flushes trailing label text; without this call, characters after the last guard bar
            // never reach Items.
            AppendCaptionIfExists();
        }

        private const char BC412_MAX_WIDTH_CODE = '5';
    }
}
