/*
 * Provides two design-time adapters over a page report's model. DesignReportThemesCollection
 * mirrors the report's theme expressions as a bindable list of strings and keeps the two lists in
 * step. Each change to the underlying ExpressionInfoCollection runs inside a ComponentUpdate scope
 * for the report and the property descriptor. Add, AddRange, Insert and Replace also ask the
 * report site's ITheme service to create the named theme before storing it. DesignStyle merges a
 * style with its named stylesheet style and evaluates each property through the expression
 * evaluator, using a fixed fallback value for each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Keeps List (this collection's items) and _realCollection in the same order, so an index in
	/// one refers to the same theme in the other; OnRemove depends on this.
	/// </summary>
	internal sealed class DesignReportThemesCollection : CollectionBase, IBindingList
	{
		private readonly ExpressionInfoCollection _realCollection;
		private readonly PropertyDescriptor _descriptor;
		public GrapeCity.ActiveReports.PageReportModel.Report Report { get { return _report; } }
		internal PropertyDescriptor PropertyDescriptor { get { return _descriptor; } }

		private readonly GrapeCity.ActiveReports.PageReportModel.Report _report;

		/// <summary>
		/// report and descriptor are required because every ComponentUpdate scope is opened on
		/// them; a null realCollection only leaves the list empty here.
		/// </summary>
		public DesignReportThemesCollection(GrapeCity.ActiveReports.PageReportModel.Report report, PropertyDescriptor descriptor, ExpressionInfoCollection realCollection)
		{
			if (report == null) throw new ArgumentNullException("report");
			if (descriptor == null) throw new ArgumentNullException("descriptor");

			_descriptor = descriptor;
			_report = report;
			_realCollection = realCollection;

			if (realCollection != null)
				foreach (var expressionInfo in realCollection)
				{
					// Converts each ExpressionInfo to its string form, so the list holds plain
					// theme names.
					string themeName = expressionInfo;
					List.Add(themeName);
				}
		}
		/// <summary>
		/// Rebuilds the underlying collection from this list's current order; the move methods use
		/// it after changing InnerList, which bypasses the CollectionBase hooks.
		/// </summary>
		private void UpdateRealCollection()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Clear();

				for (int i = 0; i < List.Count; i++)
					_realCollection.Add(this[i]);
			}
		}

		public void Add(string themeName)
		{
			// Without a site the service lookup is skipped and only the names are stored.
			var provider = _report.Site != null ? (ITheme)_report.Site.GetService(typeof(ITheme)) : null;

			using (new ComponentUpdate(_report, _descriptor))
			{
				if (provider != null) provider.CreateTheme(themeName);

				// The underlying collection is written directly, before List.Add; List.Add goes
				// through OnInsertComplete, which raises ItemAdded.
				_realCollection.Add(themeName);
				List.Add(themeName);
			}
		}

		public void AddRange(IEnumerable<string> themeCollection)
		{
			var provider = _report.Site != null ? (ITheme)_report.Site.GetService(typeof(ITheme)) : null;

			using (new ComponentUpdate(_report, _descriptor))
			{
				// All names are added inside one ComponentUpdate scope, each with its own
				// CreateTheme call and ItemAdded event.
				foreach (var themeName in themeCollection)
				{
					if (provider != null) provider.CreateTheme(themeName);

					_realCollection.Add(themeName);
					List.Add(themeName);
				}
			}
		}

		public void Insert(int index, string themeName)
		{
			var provider = _report.Site != null ? (ITheme)_report.Site.GetService(typeof(ITheme)) : null;

			using (new ComponentUpdate(_report, _descriptor))
			{
				if (provider != null) provider.CreateTheme(themeName);

				// Inserts at the same index in both lists so their positions stay aligned.
				_realCollection.Insert(index, themeName);
				List.Insert(index, themeName);
			}
		}


		public void Replace(int index, string themeName)
		{
			var provider = _report.Site != null ? (ITheme)_report.Site.GetService(typeof(ITheme)) : null;

			using (new ComponentUpdate(_report, _descriptor))
			{
				if (provider != null) provider.CreateTheme(themeName);

				// Setting List[index] runs OnSetComplete, which raises ItemChanged for this index.
				_realCollection[index] = themeName;
				List[index] = themeName;
			}
		}

		/// <summary>
		/// Checks the underlying collection rather than the mirrored list.
		/// </summary>
		public bool Contains(string fileName)
		{
			return _realCollection.Contains(fileName);
		}

		/// <summary>
		/// List.Remove finds the index and then runs OnRemove, which drops the same index from the
		/// underlying collection, so that collection is not touched here.
		/// </summary>
		public void Remove(string fileName)
		{
			List.Remove(fileName);
		}

		/// <summary>
		/// Valid indexes run from 1 to Count - 1, since the first item cannot move up.
		/// </summary>
		public void MoveUp(int index)
		{
			if (index <= 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");

			var value = InnerList[index];
			if (value == null) return;

			// RemoveAt goes through the CollectionBase hooks, so the underlying collection loses
			// the item and ItemDeleted is raised; InnerList.Insert raises nothing, and
			// UpdateRealCollection then rewrites the underlying collection. Example: [A,B,C] with
			// MoveUp(2) gives [A,C,B] and ItemMoved with new index 1, old index 2.
			RemoveAt(index);
			InnerList.Insert(index - 1, value);
			UpdateRealCollection();
			var handlers = ListChanged;
			if (handlers != null) handlers(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index - 1, index));
		}

		public void MoveDown(int index)
		{
			// Valid indexes run from 0 to Count - 2, since the last item cannot move down.
			if (index < 0 || index >= Count - 1)
				throw new ArgumentOutOfRangeException("index");

			var value = InnerList[index];
			if (value == null) return;

			// After the removal the next item has shifted into index, so inserting at index + 1
			// places the value after it. Example: [A,B,C] with MoveDown(0) becomes [B,C], then
			// [B,A,C], and ItemMoved reports new 1, old 0.
			RemoveAt(index);
			InnerList.Insert(index + 1, value);
			UpdateRealCollection();
			var handlers = ListChanged;
			if (handlers != null) handlers(this, new ListChangedEventArgs(ListChangedType.ItemMoved, index + 1, index));
		}

		/// <summary>
		/// Read-only; returns null for any item that is not a string.
		/// </summary>
		public string this[int index]
		{
			get { return List[index] as string; }
		}

		#region CollectionBase overrides

		/// <summary>
		/// Clears the underlying collection inside a ComponentUpdate scope before CollectionBase
		/// clears the inner list.
		/// </summary>
		protected override void OnClear()
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Clear();
			}

			base.OnClear();
		}

		/// <summary>
		/// Runs before the item leaves the inner list, and removes the same index from the
		/// underlying collection.
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.RemoveAt(index);
			}

			base.OnRemove(index, value);
		}
		#endregion

		#region IBindingList Members

		/// <summary>
		/// Shared by the completion overrides below to raise ListChanged with the given type and
		/// indexes.
		/// </summary>
		private void OnListChanged(ListChangedType listChangedType, int newIndex, int oldIndex)
		{
			var handlers = ListChanged;
			if (handlers != null)
				handlers(this, new ListChangedEventArgs(listChangedType, newIndex, oldIndex));
		}

		/// <summary>
		/// Sorting, indexing and searching are not supported: these members do nothing or return
		/// fixed values, and Find always returns 0.
		/// </summary>
		void IBindingList.AddIndex(PropertyDescriptor property)
		{
		}

		bool IBindingList.AllowNew
		{
			get { return true; }
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { return null; }
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return 0;
		}

		bool IBindingList.SupportsSorting
		{
			get { return false; }
		}

		bool IBindingList.IsSorted
		{
			get { return false; }
		}

		bool IBindingList.AllowRemove
		{
			get { return true; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return false; }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return ListSortDirection.Ascending; }
		}

		/// <summary>
		/// Raised by the completion hooks for add, set and remove, and by MoveUp and MoveDown for
		/// moves.
		/// </summary>
		public event ListChangedEventHandler ListChanged;

		bool IBindingList.SupportsChangeNotification
		{
			get { return true; }
		}

		void IBindingList.RemoveSort() { }

		object IBindingList.AddNew()
		{
			return AddNew();
		}

		/// <summary>
		/// Adds an empty theme name without calling the ITheme service. Only the underlying
		/// collection is changed inside the ComponentUpdate scope; List.Add runs after it and
		/// raises ItemAdded.
		/// </summary>
		public string AddNew()
		{
			string themeName = string.Empty;

			using (new ComponentUpdate(_report, _descriptor))
			{
				_realCollection.Add(themeName);
			}
			List.Add(themeName);
			return themeName;
		}

		bool IBindingList.AllowEdit
		{
			get { return true; }
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property) { }
		#endregion

		#region CollectionBase Overrides
		/// <summary>
		/// Each completion hook lets CollectionBase finish first and then reports the change, with
		/// -1 as the old index.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			OnListChanged(ListChangedType.ItemChanged, index, -1);
		}

		protected override void OnInsertComplete(int index, Object value)
		{
			base.OnInsertComplete(index, value);
			OnListChanged(ListChangedType.ItemAdded, index, -1);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			OnListChanged(ListChangedType.ItemDeleted, index, -1);
		}
		#endregion

	}

	/// <summary>
	/// Every evaluated property reads the merged Style and evaluates it again on each access, with
	/// no caching; the auto-properties are plain stored values not tied to Style.
	/// </summary>
	internal class DesignStyle : IStyle, IUprightTextStyle
	{
		protected readonly GrapeCity.ActiveReports.PageReportModel.Style Style;
		protected readonly IExpressionEvaluatorService Evaluator;
		public DesignStyle(GrapeCity.ActiveReports.PageReportModel.Style style, IExpressionEvaluatorService evaluator)
			: this(style, null, evaluator)
		{
		}

		/// <summary>
		/// With no stylesheet service, result is null and the style is merged with null.
		/// </summary>
		public DesignStyle(GrapeCity.ActiveReports.PageReportModel.Style style, IStyleSheetService styleSheetService, IExpressionEvaluatorService evaluator)
		{
			var result = styleSheetService?.GetStyle(style.StyleName);
			Style = GrapeCity.ActiveReports.PageReportModel.Style.Merge(style, result);
			Evaluator = evaluator;
		}

		/// <summary>
		/// The default border width falls back to 1pt; each side below falls back to a null Length,
		/// so an unset side does not take the default value here.
		/// </summary>
		public Length DefaultBorderWidth { get { return (Length)Evaluator.Evaluate(Style.BorderWidth.Default, "1pt"); } }
		public Length LeftBorderWidth { get { return Evaluator.Evaluate<Length>(Style.BorderWidth.Left, (Length)(string)null); } }
		public Length TopBorderWidth { get { return Evaluator.Evaluate<Length>(Style.BorderWidth.Top, (Length)(string)null); } }
		public Length RightBorderWidth { get { return Evaluator.Evaluate<Length>(Style.BorderWidth.Right, (Length)(string)null); } }
		public Length BottomBorderWidth { get { return Evaluator.Evaluate<Length>(Style.BorderWidth.Bottom, (Length)(string)null); } }

		public string DefaultBorderStyle { get { return Evaluator.Evaluate(Style.BorderStyle.Default, "None"); } }
		public string LeftBorderStyle { get { return Evaluator.Evaluate(Style.BorderStyle.Left, (string)null); } }
		public string TopBorderStyle { get { return Evaluator.Evaluate(Style.BorderStyle.Top, (string)null); } }
		public string RightBorderStyle { get { return Evaluator.Evaluate(Style.BorderStyle.Right, (string)null); } }
		public string BottomBorderStyle { get { return Evaluator.Evaluate(Style.BorderStyle.Bottom, (string)null); } }

		public string BackgroundColor { get { return Evaluator.Evaluate(Style.BackgroundColor, ""); } }

		/// <summary>
		/// Virtual, so a derived style can supply another default border color.
		/// </summary>
		public virtual string DefaultBorderColor { get { return Evaluator.Evaluate(Style.BorderColor.Default, "Black"); } }
		public string LeftBorderColor { get { return Evaluator.Evaluate(Style.BorderColor.Left, (string)null); } }
		public string TopBorderColor { get { return Evaluator.Evaluate(Style.BorderColor.Top, (string)null); } }
		public string RightBorderColor { get { return Evaluator.Evaluate(Style.BorderColor.Right, (string)null); } }
		public string BottomBorderColor { get { return Evaluator.Evaluate(Style.BorderColor.Bottom, (string)null); } }

		/// <summary>
		/// These background image members are stored values only; nothing in this class fills them
		/// from Style.
		/// </summary>
		public object BackgroundImageValue { get; set; }

		public ImageSource BackgroundImageSource { get; set; }
		public string BackgroundImageMimeType { get; set; }
		public string BackgroundRepeat { get; set; }
		public Stream BackgroundImage { get; set; }

		/// <summary>
		/// The padding setters discard the value, so padding always comes from the style, with zero
		/// as the fallback.
		/// </summary>
		public Length PaddingLeft { get { return (Length)Evaluator.EvaluateLength(Style.PaddingLeft, Length.Zero.ToString()); } set { } }

		public Length PaddingTop { get { return (Length)Evaluator.EvaluateLength(Style.PaddingTop, Length.Zero.ToString()); } set { } }

		public Length PaddingRight { get { return (Length)Evaluator.EvaluateLength(Style.PaddingRight, Length.Zero.ToString()); } set { } }

		public Length PaddingBottom { get { return (Length)Evaluator.EvaluateLength(Style.PaddingBottom, Length.Zero.ToString()); } set { } }

		/// <summary>
		/// Text-layout defaults: left-to-right, top-to-bottom writing, no upright vertical text,
		/// and 10pt Arial.
		/// </summary>
		public string WritingMode { get { return Evaluator.Evaluate(Style.WritingMode, "lr-tb"); } }
		public string UprightInVerticalText { get { return Evaluator.Evaluate(Style.UprightInVerticalText, "None"); } }
		public string FontFamily { get { return Evaluator.Evaluate(Style.FontFamily, "Arial"); } }

		public Length FontSize { get { return (Length)Evaluator.EvaluateLength(Style.FontSize, "10pt"); } }
		public string FontStyle { get { return Evaluator.Evaluate(Style.FontStyle, "Normal"); } }
		public string TextDecoration { get { return Evaluator.Evaluate(Style.TextDecoration, "None"); } }
		public string FontWeight { get { return Evaluator.Evaluate(Style.FontWeight, "Normal"); } }

		public string Direction { get { return Evaluator.Evaluate(Style.Direction, "LTR"); } }
		public string WrapMode { get { return Evaluator.Evaluate(Style.WrapMode, "WordWrap"); } }
		public string Color { get { return Evaluator.Evaluate(Style.Color, "Black"); } }

		public string TextAlign { get { return Evaluator.Evaluate(Style.TextAlign, "General"); } }
		public string TextJustify { get { return Evaluator.Evaluate(Style.TextJustify, "Auto"); } }
		public string VerticalAlign { get { return Evaluator.Evaluate(Style.VerticalAlign, "Top"); } }

		public string Format { get; set; }

		public Length LineHeight { get; set; }

		public string Language { get { return Evaluator.Evaluate(Style.Language, string.Empty); } }

		public string BackgroundGradientType { get { return Evaluator.Evaluate(Style.BackgroundGradientType, "None"); } }
		public string BackgroundGradientEndColor { get { return Evaluator.Evaluate(Style.BackgroundGradientEndColor, ""); } }
		public string Calendar { get; set; }
		public string NumeralLanguage { get; set; }
		public int NumeralVariant { get; set; }
		public Length LineSpacing { get; set; }
		public Length CharacterSpacing { get { return (Length)Evaluator.Evaluate(Style.CharacterSpacing, "0in"); } }
		public Length ShadowOffset { get { return (Length)Evaluator.Evaluate(Style.ShadowOffset, "0pt"); } }
		/// <summary>
		/// The evaluated text is converted with Convert, so a value it cannot read as the target
		/// type raises an exception. For example, MinCondenseRate reads "100" as 100 when unset.
		/// </summary>
		public bool ShrinkToFit { get { return Convert.ToBoolean(Evaluator.Evaluate(Style.ShrinkToFit, "False")); } }
		public int MinCondenseRate { get { return Convert.ToInt32(Evaluator.Evaluate(Style.MinCondenseRate, "100")); } }
		public float Angle { get { return Convert.ToSingle(Evaluator.Evaluate(Style.Angle, "0")); } }
		public int HeadingLevel { get { return Convert.ToInt32(Evaluator.Evaluate(Style.HeadingLevel, "0")); } }
		public int MaxLevel { get { return Convert.ToInt32(Evaluator.Evaluate(Style.MaxLevel, "0")); } }
		public string LeadingChar { get { return Evaluator.Evaluate(Style.LeadingChar, ""); } }

		/// <summary>
		/// The fallback expression joins the document map label and page number with a tab
		/// character (Chr(9)).
		/// </summary>
		public string LabelExpression { get { return Evaluator.Evaluate(Style.LabelExpression, "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber"); } }
		/// <summary>
		/// Read from the unevaluated LabelExpression, so it reflects whether the expression
		/// references the page number, not an evaluated result.
		/// </summary>
		public bool DisplayPageNumber { get { return Style.LabelExpression.HasDocumentMapPageNumber(); } }

		/// <summary>
		/// The indent falls back to 0.5in when the style sets none.
		/// </summary>
		public Length TextIndent { get { return (Length)Evaluator.Evaluate(Style.TextIndent, "0.5in"); } }
	}
}
