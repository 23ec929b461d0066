using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using VelneNo.Syntax;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	#region MemberInfoEventArgs
	/// <summary>Represents the member information event data.</summary>
	internal class MemberInfoEventArgs : EventArgs
	{
// Properties
		/// <summary>Gets the member.</summary>
		public  object   Member;
		/// <summary>Gets or sets the value of <see cref="Name"/> property.</summary>
		public  string   Name;
		/// <summary>Gets or sets the Description of the member.</summary>
		public string Description;
// Construction/Destruction
		/// <summary>Initializes a new instance of the MemberInfoEventArgs class.</summary>
		public MemberInfoEventArgs(object Member, string TextSelection)
		{
			this.Member = Member;
			// Name holds the text selection passed in. Description is left null for handlers to
			// fill in.
			Name        = TextSelection;
		}
	}
	#endregion
	#region CompletionResultEventArgs
	/// <summary>Represents the code completion event data.<para/></summary>
	internal class CompletionResultEventArgs : EventArgs
	{
// Properties
		/// <summary>Gets or sets the value of the "Member" property.</summary>
		public  object                       Member;
		/// <summary>Gets or sets the value of the "Name" property.<para/>Specifies the matching name.</summary>
		public  string                       Name;
		/// <summary>Gets the value of the "Result" property.</summary>
		public  object                       Result;
		/// <summary>Gets or sets the value of the "Scope" property.</summary>
		public  CodeCompletionScope          Scope;
// Construction/Destruction
		/// <summary>Initializes a new instance of the <b>CompletionResultEventArgs</b> class with the specified member and the specified matching name.</summary>
		public CompletionResultEventArgs(object Member, string TextSelection)
		{
			this.Member = Member;
			// Name comes from the text selection. Result and Scope keep their default values until
			// a handler sets them.
			Name        = TextSelection;
		}
	}
	#endregion
	#region ProviderShowEventArgs
	/// <summary>The provider show event data.<para/></summary>
	internal class ProviderShowEventArgs : EventArgs
	{
		public ICodeMember Provider;
		public bool NeedShow;

		/// <summary>Construction.</summary>
		public ProviderShowEventArgs(ICodeMember value)
		{
			Provider = value;
			// NeedShow starts true, so a handler that does nothing leaves it set.
			NeedShow = true;
		}
	}
	#endregion
// --------------------------------------------------------------------------------------------------------------
	#region OutlineItem
	/// <summary>Represents an outlined text range.</summary>
	internal class OutlineItem : TextRange, ITextItem, IRange, ICloneable
	{
		/// <summary>
		/// The parameterless constructor leaves the item hidden at level 0, unlike the
		/// four-argument constructor.
		/// </summary>
		private bool visible;
		private int level;

		/// <summary>Occurs when <see cref="Visible"/> property is changed.</summary>
		protected virtual void OnVisibleChanged()
		{}
		/// <summary>Occurs when <see cref="Level"/> property is changed.</summary>
		protected virtual void OnLevelChanged()
		{}

		/// <summary>Initializes a new instance of the OutlineItem class.</summary>
		public OutlineItem()
		{}
		/// <summary>Initializes a new instance of the OutlineItem class with the specified start position and end position.<para/>
		/// The instance is initialized with the specified text and level of outlining and is visible.</summary>
		public OutlineItem(Point aStartPoint, Point aEndPoint,
		int aLevel, string aText) : base(aStartPoint, aEndPoint)
		{
			text = aText;
			level = aLevel;
			visible = true;
		}
		/// <summary>Initializes a new instance of the OutlineItem class with the specified start position and end position.<para/>
		/// The instance is initialized with the specified text, level of outlining and visibility.</summary>
		public OutlineItem(Point aStartPoint, Point aEndPoint,
			int aLevel, string aText, bool aVisible) : base(aStartPoint, aEndPoint)
		{
			text    = aText;
			level   = aLevel;
			visible = aVisible;
		}
		/// <summary>Text displayed when the line is collapsed.</summary>
		public  virtual string Text { get { return text; } }
		/// <summary>
		/// Starts empty so Text and DisplayText are not null after the parameterless constructor.
		/// </summary>
		private string text = String.Empty;
		/// <summary>Text displayed when the line is collapsed.</summary>
		public  virtual string DisplayText  { get { return text; } }
		/// <summary>Indicating whether the range is displayed to the user.</summary>
		public  virtual bool Visible
		{
			get { return visible; }
			set
			{
				// OnVisibleChanged runs only on an actual change. Constructors set the field
				// directly, so none fire during construction.
				if (visible != value)
				{
					visible = value;
					OnVisibleChanged();
				}
			}
		}
		/// <summary>Level of the range in the hierarchy.</summary>
		public  virtual int  Level
		{
			get { return level; }
			set
			{
				// OnLevelChanged fires only when the level differs. Assigning the same value has
				// no effect.
				if (level != value)
				{
					level = value;
					OnLevelChanged();
				}
			}
		}
		/// <summary>Override.</summary>
		public override object Clone()
		{
			// The four-argument constructor always makes the item visible, so visibility is copied
			// afterwards.
			OutlineItem result = new OutlineItem(StartPoint, EndPoint, level, text);
			result.Visible = visible;
			return result;
		}
	}
	#endregion
	#region NamedPositionItem
	/// <summary>Represents a named item at a text position.</summary>
	internal class NamedPositionItem : IPositionedItem, ICloneable
	{
// Fields
		private object _value;

	// Events
		/// <summary>Occurs when <see cref="Name"/> property value is changed.</summary>
		protected  virtual void OnNameChanged()
		{}
		/// <summary>Occurs when <see cref="Value"/> property value is changed.</summary>
		protected  virtual void OnValueChanged()
		{}
		/// <summary>Occurs when <see cref="Position"/> property value is changed.</summary>
		protected  virtual void OnPositionChanged()
		{}

	// Properties

		/// <summary>Returns a string that represents the current object.</summary>
		public override string ToString()
		{
			// Falls back to the type's default text when no name is set.
			return ((name != String.Empty) ? name : base.ToString());
		}
		/// <summary>Specifies the name value.</summary>
		public virtual string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
					OnNameChanged();
				}
			}
		}
		/// <summary>
		/// Starts empty so ToString and Name do not return null after the parameterless
		/// constructor.
		/// </summary>
		private string name = String.Empty;
		/// <summary>Specifies the value.</summary>
		public virtual object Value
		{
			get { return _value; }
			set
			{
				// This compares references because _value is an object. A new boxed copy of an
				// equal number still raises OnValueChanged.
				if (_value != value)
				{
					_value = value;
					OnValueChanged();
				}
			}
		}
		/// <summary>Gets or sets the position.</summary>
		public virtual System.Drawing.Point Position
		{
			get { return position; }
			set
			{
				if (position != value)
				{
					position = value;
					OnPositionChanged();
				}
			}
		}
		private System.Drawing.Point position = System.Drawing.Point.Empty;
		/// <summary>Gets the end of the range.</summary>
		public virtual  System.Drawing.Point EndPosition
		{
			// The item spans the length of the Value's string on one line. At (4,2) with value
			// "abc", it ends at (7,2). A null Value gives an empty range.
			get { return new Point(position.X + (_value != null ? _value.ToString().Length : 0), position.Y); }
		}
		/// <summary>Gets the range of document positions occupied by the item.</summary>
		public virtual IRange Range
		{
			get { return new TextRange(position, EndPosition); }
		}

	// Construction/Destruction
		/// <summary>Initializes a new instance of the NamedPositionItem class.</summary>
		public NamedPositionItem()
		{}
		/// <summary>Initializes a new instance of the <b>NamedPositionItem</b> class, using the
		/// specified position name and value.</summary>
		public NamedPositionItem(Point ALocation, string AName, object AValue)
		{
			position = ALocation;
			name  = AName;
			_value = AValue;
		}
		/// <summary>Creates a new object that is a copy of the current instance.</summary>
		public virtual object Clone()
		{
			NamedPositionItem result = new NamedPositionItem();
			result.Name  = name;
			result.Value = Value;
			result.Position = position;
			return result;
		}
	}
	#endregion
// --------------------------------------------------------------------------------------------------------------
	#region NamedItemList
	/// <summary>Represents a list of positioned named items.</summary>
	internal class NamedItemList : PositionedList<IPositionedItem>, IPositionedItemList, ISortableBy<IPositionedItem>
	{
		/// <summary>Updates the positions of all stored objects.</summary>
		public virtual bool PositionChanged(int pos, int endy, int x, int y)
		{
		    bool result = false;
			foreach (IPositionedItem item in this)
			{
			    Point p = item.Position;
				// This early stop assumes the list is sorted by line. An unsorted list can leave
				// later items unmoved.
				if (y == 0 && p.Y > endy)
					break;
				// Items named DefinitionScopeEnd are passed true, so they move the way range end
				// points do in RangeItemList.
				if (TextRange.UpdatePos(pos, endy, x, y, ref p, item.Name == LexDefaults.DefinitionScopeEnd))
				{
					item.Position = p;
					result = true;
				}
			}
			return result;
		}
		/// <summary>Detects intersection of an area with all stored objects and deletes the intersected objects from the list.</summary>
		public virtual bool BlockDeleting(Rectangle rect)
		{
		    bool result = false;
			// Iterates backwards so removals do not skip items. Only an item's start position is
			// tested.
			for (int i = Count - 1; i >= 0; --i)
			if (InsideRange(this[i].Position, rect))
			{
				RemoveAt(i);
				result = true;
			}
			return result;
		}
		/// <summary>Sorts the list.</summary>
		void IPositionedItemList.Sort()
		{
			Sort();
		}
		/// <summary>Sorts the list using the specified comparer.</summary>
		void ISortableBy<IPositionedItem>.Sort(System.Collections.Generic.IComparer<IPositionedItem> comparer)
		{
			Sort(comparer);
		}
	}
	#endregion
	#region LexDefaults
	/// <summary>Represents the default lexer colors, scope names and formatting strings.</summary>
	internal class LexDefaults
	{
		/// <summary>Default author.</summary>
		public const string DefaultAuthor    = "Quantum Whale, LLC.";
		/// <summary>Default copyright.</summary>
		public const string DefaultCopyright = "Copyright (c) 2004 - 2009 Quantum Whale LLC.";
		/// <summary>Represents the standard scheme version - 1.5.</summary>
		public static string DefaultLexSchemeVersion = "1.5";
		/// <summary>Represents the default symbol foreground color.</summary>
		public static Color DefaultSymbolForeColor       = SystemColors.WindowText;
		/// <summary>Represents the default indents foreground color.</summary>
		public static Color DefaultIndentsForeColor      = SystemColors.ControlText;
		/// <summary>Represents the default reserved foreground color.</summary>
		public static Color DefaultReswordForeColor      = Color.Blue;
		/// <summary>Represents the default numbers foreground color.</summary>
		public static Color DefaultNumbersForeColor      = SystemColors.ControlText;
		/// <summary>Represents the default comments foreground color.</summary>
		public static Color DefaultCommentsForeColor     = Color.Green;
		/// <summary>Represents the default strings foreground color.</summary>
		public static Color DefaultStringsForeColor      = Color.Maroon;
		/// <summary>Represents the default directives foreground color.</summary>
		public static Color DefaultDirectivesForeColor   = Color.Blue;
		/// <summary>Represents the default XML comments foreground color.</summary>
		public static Color DefaultXmlCommentsForeColor  = Color.Gray;
		/// <summary>Represents the default HTML parameters foreground color.</summary>
		public static Color DefaultHtmlParamsForeColor   = Color.Red;
		/// <summary>Represents the default code snippet foreground color.</summary>
		public static Color DefaultCodeSnippetForeColor  = Color.Black;
		/// <summary>Represents the default syntax errors foreground color;</summary>
		public static Color DefaultSyntaxErrorsForeColor = Color.Red;
		/// <summary>Represents the default code snippet background color.</summary>
		public static Color DefaultCodeSnippetBackColor  = Color.FromArgb(180, 228, 180);
		/// <summary>Represents the default color of the transparent area used to transparent image drawing.</summary>
		public static Color DefaultTransparentColor      = Color.Magenta;
		/// <summary>Represents the default code completion or expression insight delay, in milliseconds.</summary>
		public static int   DefaultCompletionDelay = 100;

		/// <summary>Represents the text that is outlined.</summary>
		public static string OutlineText       = "Outline_Text";
		/// <summary>Represents the declaration scope.</summary>
		public static string DeclarationScope  = "Declaration_Scope";
		/// <summary>Represents the definition scope.</summary>
		public static string DefinitionScope    = "Definition_Scope";
		/// <summary>Represents the definition scope without an ending declaration.</summary>
		public static string DefinitionScopeEndExpected = "Definition_Scope_End_Expected";
		/// <summary>Represents the definition scope with an ending declaration.</summary>
		public static string DefinitionScopeEnd = "Definition_Scope_End";
		/// <summary>Represents the block scope.</summary>
		public static string BlockScope         = "Block_Scope";
		/// <summary>Represents the suppress reparsing scope.</summary>
		public static string SuppressReparsingScope = "SuppressReparsing_Scope";
		/// <summary>Represents the default character delimiter between the text and a caret.</summary>
		public static char   DefaultCaretSymbol    = '|';
		/// <summary>Represents the default HTML auto indent characters.</summary>
		public static string DefaultHtmlAutoIndentChars = "\r\n";
		/// <summary>Represents the default delimiter characters that denote the start and end snippet paths.</summary>
		public static string DefaultSnippetDelimiter = "$";
		/// <summary>Represents the default delimiter for the snippet paths.</summary>
		public static string DefaultSnippetPathSeparator = ">";
		/// <summary>Represents the default tag name for the bold text.</summary>
		public static string DefaultBoldTag    = "<b>";
		/// <summary>Represents the default tag name that ends the bold text.</summary>
		public static string DefaultBoldEndTag = "</b>";
		/// <summary>Represents the default break line tag name.</summary>
		public static string DefaultBrTag      = "<br>";
		/// <summary>Reserved.</summary>
		public static string SummaryDescription       = "Summary";
	}
	#endregion
	#region RangeItemList
	/// <summary>Represents a sorted collection of <see cref="SyntaxError"/> elements.</summary>
	internal class RangeItemList : PositionedList<SyntaxError>, ISizedItemList, ISortableBy<SyntaxError>
	{
		/// <summary>Updates the positions of all stored objects.</summary>
		public virtual bool PositionChanged(int pos, int endy, int x, int y)
		{
		    bool result = false;
			foreach (SyntaxError item in this)
			{
			    IRange r = item.Range;
			    Point p = r.StartPoint;
				if (y == 0 && p.Y > endy)
					break;
				// The start and end of each error range are updated separately. Either one moving
				// makes the call return true.
				if (TextRange.UpdatePos(pos, endy, x, y, ref p, false))
				{
					r.StartPoint = p;
					result = true;
				}
				p = r.EndPoint;
				if (TextRange.UpdatePos(pos, endy, x, y, ref p, true))
				{
					r.EndPoint = p;
					result = true;
				}
			}
			return result;
		}
		/// <summary>Detects intersection of an area with all stored objects and deletes the intersected objects from the list.</summary>
		public virtual bool BlockDeleting(Rectangle rect)
		{
		    bool result = false;
			// The loop runs from the end so RemoveAt does not shift indices that are still to be
			// visited.
			for (int i = Count - 1; i >= 0; --i)
			{
			    IRange r = this[i].Range;
				// The test uses the column just before the end point, clamped at 0. A range ending
				// at (5,2) is tested at (4,2), and one ending at (0,3) is tested at (0,3). The
				// whole range must be covered for the item to be removed.
				if (InsideRange(r.StartPoint, rect) && InsideRange(new Point(Math.Max(r.EndPoint.X - 1, 0), r.EndPoint.Y), rect))
				{
					RemoveAt(i);
					result = true;
				}
			}
			return result;
		}
		/// <summary>Updates the positions of the stored objects, staring from Pos position.</summary>
		public virtual bool PositionChanged(int pos, int endy, int x, int y, IComparer<SyntaxError> comparer)
		{
		    bool result = false;
			int index;
			// The list must be sorted by position. If no item matches the key at (pos, endy), step
			// back one so the item that starts just before the edit is also updated, since its
			// range can reach into it.
			if (!FindLast((SyntaxError)new PositionKey(new Point(pos, endy)), out index, comparer))
				index = index - 1;
			// Math.Max keeps the start at 0 when the step back gives -1 on an empty list or before
			// the first item.
			for (int i = Math.Max(index, 0); i < Count; ++i)
			{
				SyntaxError attrs = this[i];
				Point p = attrs.Position;
				Point ep = attrs.Range.EndPoint;
				// With no line delta (y == 0), items that start below line endy cannot move.
				// Because of the sort order, the loop can stop at the first one.
				if (y == 0 && p.Y > endy)
					break;
				// The start is passed false and the end true, so UpdatePos treats the two ends of
				// a range differently. The same pairing is used in the overload above.
				if (UpdatePos(pos, endy, x, y, ref p, false))
				{
					attrs.Position = p;
					result = true;
				}
				if (UpdatePos(pos, endy, x, y, ref ep, true))
				{
					attrs.Range.EndPoint = ep;
					result = true;
				}
			}
			return result;
		}
		/// <summary>Detects intersection of an area with all stored objects and deletes the intersected objects from the list.</summary>
		public virtual bool BlockDeleting(Rectangle rect, IComparer<SyntaxError> comparer)
		{
		    bool result = false;
		    int index;
			// When the bottom-right corner is found, move one past it. Math.Min below then clamps
			// the index to the last item, including when the index is Count.
			if (FindLast((SyntaxError)new PositionKey(new Point(rect.Right, rect.Bottom)), out index, comparer))
				index = index + 1;
			for (int i = Math.Min(index, Count - 1); i >= 0; --i)
			{
				SyntaxError attrs = this[i];
				// Walking backwards through a sorted list, once an item starts above the
				// rectangle, every earlier item does too.
				if (attrs.Position.Y < rect.Top)
					break;
				// An item is removed only when both its start and its end lie in the rectangle.
				// Partly covered errors are kept.
				if (InsideRange(attrs.Position, rect) && InsideRange(attrs.Range.EndPoint, rect, true))
				{
					RemoveAt(i);
					result = true;
				}
			}
			return result;
		}
		/// <summary>Gets availability of an item at a specified position.<para/>
		/// Returns true if an item is found at this position; otherwise false, and outIndex holds the index of the nearest left element.</summary>
		public virtual  bool FindErrorAt(Point pos, bool inclusively, out int outIndex, IComparer<SyntaxError> comparer)
		{
			// When inclusively is true, only the FindLast result counts, and outIndex is its
			// insertion point.
			bool result = this.FindLast((SyntaxError)new PositionKey(pos), out outIndex, comparer);
			if (!inclusively)
			{
				if (!result)
				{
					// On a miss, look at the item just left of the insertion point. Return true if
					// pos lies within its start and end, both ends inclusive. outIndex then points
					// at that item.
					outIndex = outIndex - 1;
					if (outIndex >= 0 && outIndex < Count)
					{
					    SyntaxError item = this[outIndex];
					    Point p = item.Position;
					    Point ep = item.Range.EndPoint;
						if ((p.Y < pos.Y) || (p.Y == pos.Y && p.X <= pos.X))
							if ((ep.Y > pos.Y) || (ep.Y == pos.Y && ep.X >= pos.X))
							return true;
					}
				}			
			}
			return result;
		}
		/// <summary>Sorts the list using the specified comparer.</summary>
		void ISortableBy<SyntaxError>.Sort(System.Collections.Generic.IComparer<SyntaxError> comparer)
		{
			Sort(comparer);
		}
	}
	#endregion
}
