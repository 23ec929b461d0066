/*
 * Describes a TextRange with an outline level, a text label and a visibility flag. Text and
 * DisplayText both return the same stored text. Visible and Level call empty virtual hooks when
 * they change. The four-argument constructor makes the range visible, while the parameterless one
 * leaves it hidden at level 0.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class OutlineRange : TextRange, ITreeNodeItem, ITextRange
	{
		public OutlineRange()
		{
		}
		
		public OutlineRange(Point start, Point end, int level, string text)
				: base(start, end)
		{
			this.text = text;
			this.level = level;
			visible = true;
		}

		public OutlineRange(Point start, Point end, int level, string text, bool visible)
				: base(start, end)
		{
			this.text = text;
			this.level = level;
			this.visible = visible;
		}

		private string text = String.Empty;
		
		public virtual string Text
		{
			get {return text;}
		}

		public virtual string DisplayText
		{
			get {return text;}
		}

		private bool visible;
		
		public virtual bool Visible
		{
			get {return visible;}
			set
			{
				if (visible != value)
				{
					visible = value;
					OnVisibleChanged();
				}
			}
		}

		protected virtual void OnVisibleChanged()
		{
		}

		private int level;
		
		public virtual int Level
		{
			get {return level;}
			set
			{
				if (level != value)
				{
					level = value;
					OnLevelChanged();
				}
			}
		}
		
		protected virtual void OnLevelChanged()
		{
		}

		/// <summary>
		/// The four-argument constructor forces Visible to true, so the copy's visibility is set
		/// afterwards to match the source.
		/// </summary>
		public override object Clone()
		{
			OutlineRange dt = new OutlineRange(
					StartPoint,
					EndPoint,
					level,
					text);
			dt.Visible = visible;
			return dt;
		}
	}
}
