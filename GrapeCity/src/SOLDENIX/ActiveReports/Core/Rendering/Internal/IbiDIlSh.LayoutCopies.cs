using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Text;
using TextboxProxy = GrapeCity.ActiveReports.Rendering.Components.TextboxProxy;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal struct InteractivityCaps
	{
		public readonly bool SupportsInteractivity;

		public readonly bool SupportsInteractiveSorting;

		public InteractivityCaps(bool supportsInteractivity, bool supportsInteractiveSorting)
		{
			SupportsInteractivity = supportsInteractivity;
			SupportsInteractiveSorting = supportsInteractiveSorting;
		}
	}
	/// <summary>
	/// The query runs when enumerated, not when called. It keeps items that are not toggle
	/// receivers and items that are not hidden. Hidden items are kept only when includeCollapsible
	/// is set and they name a toggle item.
	/// </summary>
	internal static class VisibilityFilterExtensions
	{
		public static IEnumerable<T> VisibilityFilter<T>(this IEnumerable<T> itemsToFilter, bool includeCollapsible = false)
		{
			return from item in itemsToFilter
				let r = item as IToggleReceiver
				where r == null || !r.Hidden || (includeCollapsible && !string.IsNullOrEmpty(r.ToggleItem))
				select item;
		}
	}
}
namespace GrapeCity.ActiveReports.Layout
{
	public struct PageInfoResult
	{
		public PageInfoResult(object value, PageInfoStatus status, bool hasValue)
		{
			this = default(PageInfoResult);
			Value = value;
			Status = status;
			HasValue = hasValue;
		}

		public object Value
		{
			get;
			private set;
		}

		public PageInfoStatus Status
		{
			get;
			private set;
		}

		public bool HasValue
		{
			get;
			private set;
		}

		/// <summary>
		/// True only when a value is present and its status is Valid.
		/// </summary>
		public bool ValueIsValid
		{
			get
			{
				if (HasValue)
				{
					return Status == PageInfoStatus.Valid;
				}
				return false;
			}
		}

		/// <summary>
		/// No value, with status Invalid.
		/// </summary>
		public static readonly PageInfoResult Invalid = new PageInfoResult(null, PageInfoStatus.Invalid, hasValue: false);
	}
	[DebuggerDisplay("[{Left}, {Top}, {Width}, {Height}]")]
	public struct Rect<T> where T : struct
	{
		public Rect(T left, T top, T width, T height)
			: this(new Point<T>(left, top), new Size<T>(width, height))
		{
		}

		public Rect(Point<T> location, Size<T> size)
		{
			this = default(Rect<T>);
			Location = location;
			Size = size;
		}

		public Point<T> Location
		{
			get;
			private set;
		}

		public Size<T> Size
		{
			get;
			private set;
		}

		public T Left => Location.X;

		public T Top => Location.Y;

		public T Width => Size.Width;

		public T Height => Size.Height;

		public static Rect<T> Empty = new Rect<T>(Point<T>.Origin, Size<T>.Empty);
	}
	[DebuggerDisplay("[{X}, {Y}]")]
	public struct Point<T> where T : struct
	{
		public T X
		{
			get;
			set;
		}

		public T Y
		{
			get;
			set;
		}

		public Point(T x, T y)
		{
			this = default(Point<T>);
			X = x;
			Y = y;
		}

		public static readonly Point<T> Origin = new Point<T>(default(T), default(T));
	}
	public class Line<T> where T : struct
	{
		public Point<T> P1 { get; private set; }

		public Point<T> P2 { get; private set; }

		public Line(Point<T> p1, Point<T> p2)
		{
			P1 = p1;
			P2 = p2;
		}
	}
	[DebuggerDisplay("[{Width}, {Height}]")]
	public struct Size<T> where T : struct
	{
		public T Width
		{
			get;
			set;
		}

		public T Height
		{
			get;
			set;
		}

		public Size(T width, T height)
		{
			this = default(Size<T>);
			Width = width;
			Height = height;
		}

		public static readonly Size<T> Empty = new Size<T>(default(T), default(T));
	}
}
