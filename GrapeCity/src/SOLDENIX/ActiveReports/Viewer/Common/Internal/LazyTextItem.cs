using System;
using GrapeCity.Viewer.Common;
using static GrapeCity.Viewer.Common.Model.DocumentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/**
	 * <summary>
	 * Implementation of <see cref="T:GrapeCity.Viewer.Common.Model.DocumentModel.TextItem" /> whose text is requested on first access.
	 * </summary>
	 */
	internal sealed class LazyTextItem : TextItem
	{
		/**
		 * <summary>
		 * Backing field for the item text.
		 * </summary>
		 */
		private string _text;

		/**
		 * <summary>
		 * Function <see cref="T:System.Func`1" /> returns the item text.
		 * </summary>
		 */
		private readonly Func<string> _getItemText;

		/// <summary>
		/// getText is called at most once, when Text is first read, and only if it returns
		/// non-null.
		/// </summary>
		public LazyTextItem(int itemIndex, Rect area, Func<string> getText) : base(itemIndex, area)
		{
			this._getItemText = getText;
		}

		/**
		 * <inheritdoc />
		 */
		public override string Text
		{
			get
			{
				string text = this._text;
				string result;
				// A null result is not cached, so getText is called again on the next read.
				if ((result = text) == null)
				{
					result = (this._text = this._getItemText());
				}
				return result;
			}
		}
	}
}
