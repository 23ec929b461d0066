/*
 * Holds a named value at a text position, with a range running from that position across the
 * value's text on the same line. Each property setter stores a new value only when it differs from
 * the old one, then calls an empty virtual hook that subclasses can override. Clone copies name,
 * value and position into a new instance.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ModifierAttribute : NodeAttribute, ICloneable
	{
		public ModifierAttribute()
		{
		}

		public ModifierAttribute(Point position, string name, object value)
		{
			this.position = position;
			this.name = name;
			this._value = value;
		}

		private string name = String.Empty;
		
		public virtual string Name
		{
			get {return name;}
			set
			{
				if (name != value)
				{
					name = value;
					OnNameChanged();
				}
			}
		}
		
		protected virtual void OnNameChanged()
		{
		}
		
		private object _value;
		
		public virtual object Value
		{
			get {return _value;}
			set
			{
				// Both sides are typed object, so this compares references: an equal but
				// separately boxed value still counts as a change and fires the hook.
				if (_value != value)
				{
					this._value = value;
					OnValueChanged();
				}
			}
		}
		
		protected virtual void OnValueChanged()
		{
		}

		private Point position = Point.Empty;
		
		public virtual Point Position
		{
			get {return position;}
			set
			{
				if (position != value)
				{
					position = value;
					OnPositionChanged();
				}
			}
		}
		
		/// <summary>
		/// Adds the length of Value's string form to X. For example, position (4,2) with value
		/// "abc" gives (7,2), and a null value gives the start point itself.
		/// </summary>
		public virtual Point EndPosition {
			get {return new Point(
					position.X + ((_value != null) ? 
					    _value.ToString().Length
					    : 0),
					position.Y
					);}
		}

		public virtual ITextRange Range {
			get {return new VelneNo.Syntax.TextRange(position, EndPosition);}
		}
		
		protected virtual void OnPositionChanged()
		{
		}

		public override string ToString()
		{
			if (name != String.Empty)
				return name;
			return base.ToString();
		}

		/// <summary>
		/// Fields are copied through the setters, so the new instance's change hooks fire for each
		/// field that differs from its defaults.
		/// </summary>
		public virtual object Clone()
		{
			ModifierAttribute d = new ModifierAttribute();
			d.Name = name;
			d.Value = Value;
			d.Position = position;
			return d;
		}
	}
}
