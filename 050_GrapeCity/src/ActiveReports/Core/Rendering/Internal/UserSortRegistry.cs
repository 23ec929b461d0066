/*
 * Records each text box's user-sort definition under its report id and item name, then looks it up
 * by the ReportName and Name of a ReportItemKey, so a lookup only finds definitions registered
 * earlier.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
    internal sealed class UserSortRegistry
    {
        public void Register(string reportId, TextBox item)
        {
            // The indexer overwrites any earlier definition for the same report and name instead
            // of throwing.
            _userSorts[new UserSortKey(reportId, ((ReportItem)item).Name)] = item.UserSort;
        }

        public UserSort FindUserSort(ReportItemKey key)
        {
            // An unregistered pair returns null.
            if (!_userSorts.TryGetValue(new UserSortKey(key.ReportName, key.Name), out var value))
            {
                return null;
            }

            return value;
        }

        private readonly IDictionary<UserSortKey, UserSort> _userSorts =
            new Dictionary<UserSortKey, UserSort>();

        /// <summary>
        /// Default struct equality compares both string fields by value.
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
    }
}
