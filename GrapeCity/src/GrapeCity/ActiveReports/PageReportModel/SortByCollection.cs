/*
 * Ordered list of SortBy entries that can be filled in bulk, copied to an array and validated.
 * Validation checks each entry's sort expression and gathers any resulting warnings into one
 * array.
 */
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [System.Serializable]
    public sealed class SortByCollection : Collection<SortBy>, IValidateable
    {
        public SortByCollection()
        {
        }

        public void AddRange(IEnumerable<SortBy> items)
        {
            // A null sequence adds nothing instead of throwing. Items are appended in order, and
            // duplicates are kept.
            if (items == null)
            {
                return;
            }
            foreach (SortBy cb in items)
            {
                Add(cb);
            }
        }

        public SortBy[] ToArray()
        {
            // Returns a new array, so changes to it do not alter the collection.
            return Items.ToArray();
        }

        /// <summary>
        /// Passes each SortExpression to the shared expression check, which appends any entry to
        /// the list. An empty collection yields an empty array.
        /// </summary>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            List<ValidationEntry> by = new List<ValidationEntry>();
            foreach (SortBy cc in this)
            {
                ReportComponentValidation.AddExpressionWarningFlagged(cc.SortExpression, by, context, "InvalidHiddenExpression", new object[]
                {
                    "Sorting",
                    "SortingExpression",
                    cc.SortExpression
                }, this, false);
            }
            return by.ToArray();
        }
    }
}
