/*
 * Records the UserSort of each text box under its report id and item name, and returns it later
 * for a ReportItemKey, or null when nothing was registered.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
	internal sealed class UserSortStore
	{
		/// <summary>
		/// Default struct equality compares both strings by value, so equal id and name pairs find
		/// the same entry.
		/// </summary>
		private struct UserSortKey
		{
			public readonly string ReportId;

			public readonly string ItemName;

			public UserSortKey(string reportId, string itemName)
			{
				ReportId = reportId;
				ItemName = itemName;
			}
		}

		private readonly IDictionary<UserSortKey, UserSort> _userSorts = new Dictionary<UserSortKey, UserSort>();

		public void Register(string reportId, TextBox textBox)
		{
			// Registering the same report id and text box name again replaces the earlier sort.
			_userSorts[new UserSortKey(reportId, textBox.Name)] = textBox.UserSort;
		}

		public UserSort FindUserSort(ReportItemKey key)
		{
			if (!_userSorts.TryGetValue(new UserSortKey(key.ReportName, key.Name), out var sortExpression))
			{
				return null;
			}
			return sortExpression;
		}
	}
}
