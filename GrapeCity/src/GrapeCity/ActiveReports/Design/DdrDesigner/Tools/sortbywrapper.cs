using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Components;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Proxies;
using GrapeCity.ActiveReports.Design.Win.Internal;

using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// A class for storing column direction and expression fields.
	/// </summary>
	internal sealed class SortByWrapper : IEditableObject
	{
		#region Fields (4)

		/// <summary>
		/// Bridges a SortBy to a grid row. The edit methods snapshot and restore values for
		/// IEditableObject.
		/// </summary>
		private readonly SortBy _realSortBy;
		private readonly SortByCollectionBindingList _owner;
		private bool isNew;

		public const string DirectionProperty = "Direction";
		public const string SortExpressionProperty = "SortExpression";

		#endregion Fields

		#region Properties (4)

		/// <summary>
		/// Gets an indicator as to whether the item being edited
		/// is a new item.
		/// </summary>
		public bool IsNew
		{
			get
			{
				return isNew;
			}
		}

		/// <summary>
		/// Column header value for the direction grid.
		/// </summary>
		public static string DirectionColumnHeaderText
		{
			get
			{
				return GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.DirectionColumnHeaderText;
			}
		}

		/// <summary>
		/// Column header value for the expression grid.
		/// </summary>
		public static string SortExpressionColumnHeaderText
		{
			get
			{
				return GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.ExpressionColumnHeaderText;
			}
		}

		/// <summary>
		/// Gets or sets the Direction property.
		/// </summary>
		public string Direction
		{
			get
			{
				// The enum name is shown as text, and the setter parses that same name back.
				return _realSortBy.Direction.ToString();
			}
			set
			{
				// Enum.Parse is case-sensitive here and throws on an unknown name or a null value.
				_realSortBy.Direction = (SortByDirection) Enum.Parse(typeof(SortByDirection), value);
				RaiseItemChanged();
			}
		}

		/// <summary>
		/// Gets or sets the SortExpression property.
		/// </summary>
		public string SortExpression
		{
			// The expression text is shortened for display and
			// expanded again when it is set.
			get
			{
				StringExpressionInfoConverter converter = new StringExpressionInfoConverter();
				// The displayed text is shortened, and the setter expands it back before storing
				// the expression.
				return ReportDesignHelpers.ShortenDisplayText(converter.ConvertToString(_realSortBy.SortExpression));
			}
			set
			{
				_realSortBy.SortExpression = (ExpressionInfo) ReportDesignHelpers.ExpandShortenedText(value);
				RaiseItemChanged();
			}
		}

		#endregion Properties

		#region Constructors (1)

		/// <summary>
		/// Initializes the members of the object. When no SortBy object
		/// is given, a new one is created and the item is marked as new.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="realSortBy"></param>
		public SortByWrapper(SortByCollectionBindingList owner,
							 SortBy realSortBy)
		{
			// The owner is required because the change notification and CancelEdit on a new item
			// both use it.
			if (owner == null)
				throw new ArgumentNullException("owner");
			_owner = owner;
			// A null SortBy marks a row the grid has just added; CancelEdit removes such a row
			// instead of restoring it.
			if (realSortBy == null)
			{
				isNew = true;
				_realSortBy = new SortBy();
			}
			else
			{
				isNew = false;
				_realSortBy = realSortBy;
			}
		}
		#endregion Constructors

		#region Methods (7)

		/// <summary>
		/// Notify the parent SortByCollectionBindingList that this object has
		/// been changed and needs to be updated.
		/// </summary>
		private void RaiseItemChanged()
		{
			if (_owner != null)
				_owner.NotifyListItemChanged(this);
		}

		/// <summary>
		/// Conversion from the bridge object to the real object.
		/// </summary>
		/// <param name="sortBy"></param>
		/// <returns></returns>
		public static explicit operator SortBy(SortByWrapper sortBy)
		{
			return sortBy._realSortBy;
		}

		/// <summary>
		/// Commit the changes to the SortBy object.
		/// </summary>
		public void EndEdit()
		{
			// Committing only clears the flags; the changes already sit on the SortBy, since the
			// setters write through at once.
			isNew = false;
			editing = false;
		}

		/// <summary>
		/// Reject any changes made to the SortBy object or remove it
		/// from the collection if it was newly added.
		/// </summary>
		public void CancelEdit()
		{
			bool wasEditing = editing;
			editing = false;
			// Because we're a new object, we need to remove ourselves
			// since we'll never make it to the collection otherwise.
			if (isNew)
			{
				// A new row is taken out of the owner list, because it has no earlier values to
				// restore.
				_owner.Remove(this);
			}
			// After EndEdit, or without a BeginEdit, there is no snapshot and the values stay.
			else if (wasEditing)
			{
				// Not new, just make sure our changes aren't reflected.
				_realSortBy.Direction = oldDirection;
				_realSortBy.SortExpression = ExpressionInfo.FromString(
					oldSortExpression);
			}
		}

		/// <summary>
		/// Set up a transaction where changes to any SortBy objects are
		/// not refleccted back in the report until the user commits
		/// the changes (EndEdit) or rejects them (CancelEdit).
		/// </summary>
		public void BeginEdit()
		{
			// A repeated BeginEdit keeps the first snapshot, so one cancel goes back to the state
			// before editing began.
			if (editing)
				return;
			editing = true;
			// Make sure we keep these around in case the user cancels.
			StringExpressionInfoConverter converter = new StringExpressionInfoConverter();
			// The expression is kept as its string form and rebuilt with FromString when an edit
			// is cancelled.
			oldSortExpression = converter.ConvertToString(_realSortBy.SortExpression);
			oldDirection = _realSortBy.Direction;
		}

		#endregion Methods

		private bool editing;
		private SortByDirection oldDirection;
		private string oldSortExpression;
	}
}
