/*
 * Collects barcode output as an ordered list of items: bars built from pattern digit strings,
 * caption text and caption-start markers. Each Append method checks the whole string first, so a
 * rejected string adds nothing. Patterns 93 and 412 carry the bar colour from one call to the
 * next. Label characters wait in a buffer until GuardBar(true) or RenderComplete turns them into
 * one caption item. A renderer later reads Items and sizes each item from its own width table.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class BarPatternEncoder : IBarEncodingBuffer
	{
		private readonly IList<BufferItem> items = new List<BufferItem>();
		private readonly StringBuilder labelBuffer = new StringBuilder();
		private bool nextBar93IsBlack = true;
		private bool nextBar412IsBlack = true;
		private bool isGuardBar;
		private const char BC412_MAX_WIDTH_CODE = '5';

		public bool AppendPattern505(string text)
		{
			// Any character outside 0 to 8 rejects the whole string. An empty string passes and
			// adds nothing.
			if (!text.All(ch => (('0' <= ch) && (ch <= '8'))))
			{
				return false;
			}
			// Digits 0 to 3 and 4 to 8 share width indices, and digits 4 and up are black.
			// Example: "52" gives a black bar with index 0, then a white one with index 2.
			int[] widths = { 0, 1, 2, 3, 0, 0, 1, 2, 3 };
			AppendItems(text.Select(ch => new BarItem(widths[ch - '0'], ch >= '4', this.isGuardBar)));
			return true;
		}

		private void AppendItems(IEnumerable items)
		{
			foreach (BufferItem item in items)
			{
				this.items.Add(item);
			}
		}

		public bool AppendPattern93(string text)
		{
			if (!text.All(ch => (('1' <= ch) && (ch <= '4'))))
			{
				return false;
			}
			// Colour alternates per character, and the colour after the last character is kept, so
			// a later call continues the alternation. Pattern 412 keeps its own flag. Example:
			// "132" starting black yields black 0, white 2, black 1, and the next bar starts
			// white.
			bool black = this.nextBar93IsBlack;
			foreach (var code in text)
			{
				var item = new BarItem(code - '1', black, this.isGuardBar);
				this.items.Add(item);
				black = !black;
			}
			this.nextBar93IsBlack = black;
			return true;
		}

		public bool AppendPattern412(string text)
		{
			if (!text.All(ch => (('1' <= ch) && (ch <= BC412_MAX_WIDTH_CODE))))
			{
				return false;
			}
			bool black = this.nextBar412IsBlack;
			foreach (var code in text)
			{
				var item = new BarItem(code - '1', black, this.isGuardBar, maxWidth: BC412_MAX_WIDTH_CODE - '0');
				this.items.Add(item);
				black = !black;
			}
			this.nextBar412IsBlack = black;
			return true;
		}

		public bool AppendPatternS(string text)
		{
			if (!text.All(ch => (ch == '0' || ch == '1')))
			{
				return false;
			}
			AppendItems(text.Select(this.CreateBarItemS));
			return true;
		}

		public void GuardBar(bool sw)
		{
			// Repeating the current state adds nothing. Switching on flushes pending label text as
			// a caption before the guard bars. Switching off adds a CaptionStartItem marker.
			if (this.isGuardBar == sw)
			{
				return;
			}
			this.isGuardBar = sw;
			if (sw)
			{
				DrawCaption();
			}
			else
			{
				this.items.Add(new CaptionStartItem());
			}
		}

		private void DrawCaption()
		{
			// The buffer is emptied after the flush, so each label character lands in one
			// CaptionItem.
			if (this.labelBuffer.Length > 0)
			{
				this.items.Add((BufferItem)new CaptionItem(this.labelBuffer.ToString()));
				this.labelBuffer.Remove(0, this.labelBuffer.Length);
			}
		}

		public bool AppendPatternS2(string text)
		{
			if (!text.All(ch => (ch == '0' || ch == '1')))
			{
				return false;
			}
			AppendItems(text.Select(ch => new BarItemS2(ch == '1')));
			return true;
		}

		public bool AppendPatternS4(string text)
		{
			if (!text.All(ch => (ch >= '0' && ch <= '3')))
			{
				return false;
			}
			AppendItems(text.Select(ch => new BarItemS4(ch - '0')));
			return true;
		}

		public IEnumerable<BarPatternEncoder.BufferItem> Items
		{
			get
			{
				// The query is deferred: enumerating it again also sees items appended since, and
				// callers are not handed the list itself.
				return from i in this.items
					   where true
					   select i;
			}
		}
		private BarPatternEncoder.BarItem CreateBarItemS(char ch)
		{
			return new BarPatternEncoder.BarItem(1, ch == '1', this.isGuardBar);
		}

		public void AppendLabel(char value)
		{
			this.labelBuffer.Append(value);
		}

		public void AppendChecksumLabel(char value)
		{
			AppendLabel(value);
		}

		/// <summary>
		/// Flushes label text left after the last guard section. Call it once all patterns and
		/// labels are appended.
		/// </summary>
		public void RenderComplete()
		{
			DrawCaption();
		}

		#region inner classes

		public abstract class BufferItem
		{
			public abstract float GetWidth(float[] widths);
		}

		public class BarItem : BufferItem
		{
			private const int DEFAULT_MAX_WIDTH = 4;
			private readonly int _widthIndex;

			public bool Black
			{
				get;
				private set;
			}

			public bool IsGuardbar
			{
				get;
				private set;
			}

			public BarItem(int widthIndex, bool black, bool isGuardbar)
				: this(widthIndex, black, isGuardbar, DEFAULT_MAX_WIDTH)
			{
			}

			public BarItem(int widthIndex, bool black, bool isGuardbar, int maxWidth)
			{
				this._widthIndex = widthIndex;
				this.Black = black;
				this.IsGuardbar = isGuardbar;
			}

			/// <summary>
			/// Looks the width index up in the caller's table. The Append methods produce indices 0
			/// to 3, or 0 to 4 for pattern 412, so the table must cover them.
			/// </summary>
			public override float GetWidth(float[] widths)
			{
				return widths[this._widthIndex];
			}
		}

		#endregion

		public class BarItemS2 : BufferItem
		{
			public bool Tall
			{
				get;
				private set;
			}

			public BarItemS2(bool tall)
			{
				Tall = tall;
			}

			public override float GetWidth(float[] widths)
			{
				return widths[0] + widths[1];
			}
		}

		public class BarItemS4 : BufferItem
		{
			public int Code
			{
				get;
				private set;
			}

			public BarItemS4(int code)
			{
				Code = code;
			}

			public override float GetWidth(float[] widths)
			{
				return 2.0f * widths[0];
			}
		}

		public class CaptionItem : BufferItem
		{
			public string Caption
			{
				get;
				private set;
			}

			public CaptionItem(string caption)
			{
				Caption = caption;
			}

			/// <summary>
			/// Captions take no horizontal space.
			/// </summary>
			public override float GetWidth(float[] widths)
			{
				return 0.0f;
			}
		}

		public class CaptionStartItem : BufferItem
		{
			public override float GetWidth(float[] widths)
			{
				return 0.0f;
			}
		}

	}
}
