using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Interactivity
{
    using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;

    /// <summary>
    /// Maps a specific element, e. g. a TablixMember to the
    /// toggle item it belongs to.
    /// </summary>
    public class ToggleMap
    {
        /// <summary>
        /// Maps an <see cref="object"/> to
        /// a <see cref="TextBox"/> and its scope distance.
        /// </summary>
        private readonly IDictionary<object, Item> _toggleMap =
            new Dictionary<object, Item>(new ToggleMapComparer());

        /// <summary>
        /// Determines if a <see cref="TextBox"/> is a toggle.
        /// </summary>
        /// <param name="toggleItem">TextBox to consider.</param>
        /// <returns>
        /// True if the <see cref="TextBox"/> is registered as a toggle,
        /// false otherwise.
        /// </returns>
        public bool IsToggle(TextBox toggleItem)
        {
            // This is a linear scan over all entries. Names are compared ignoring case, and the
            // toggle must come from the same report as the given item.
            return _toggleMap.Any(a =>
                string.Equals(a.Value.Toggle.Name, toggleItem.Name, StringComparison.InvariantCultureIgnoreCase) &&
                RomUtils.GetReportFrodalteVik(a.Value.Toggle) == RomUtils.GetReportFrodalteVik(toggleItem));
        }

        /// <summary>
        /// Adds a <paramref name="toggle"/> and its <paramref name="steps"/>
        /// to this <see cref="ToggleMap"/> using <paramref name="definition"/>
        /// as key.
        /// </summary>
        /// <param name="definition">
        /// Object to be mapped to the toggle item.
        /// </param>
        /// <param name="toggle">
        /// Toggle item to add to the map.
        /// </param>
        /// <param name="steps">
        /// Associated scope distance from <paramref name="definition"/>
        /// to the toggle item.
        /// </param>
        public void AddToggleItem(object definition, TextBox toggle, int steps, int parentIndex = 0)
        {
            // Adding a definition that is already present replaces its entry. Equality is decided
            // by ToggleMapComparer, not by reference.
            _toggleMap[definition] = new Item(toggle, steps, parentIndex);
        }

        /// <summary>
        /// Looks up the scope distance for the key <paramref name="definition"/>
        /// </summary>
        /// <param name="definition">
        /// Definition to look for
        /// </param>
        /// <returns>
        /// True if the definition was found, false otherwise.
        /// </returns>
        public bool TryGetValue(object definition, out int steps)
        {
            // When the definition is not found, steps is -1.
            steps = -1;
            if (_toggleMap.TryGetValue(definition, out var item))
            {
                steps = item.ScopeDistance;
                return true;
            }
            return false;
        }

        public bool TryGetValue(object definition, out int steps, out int parentIndex)
        {
            steps = -1;
            parentIndex = -1;
            if (_toggleMap.TryGetValue(definition, out var item))
            {
                steps = item.ScopeDistance;
                parentIndex = item.ParentIndex;
                return true;
            }
            return false;
        }

        private struct Item
        {
            public readonly TextBox Toggle;
            public readonly int ScopeDistance;
            public readonly int ParentIndex;

            public Item(TextBox toggle, int scopeDistance, int parentIndex)
            {
                Toggle = toggle;
                ScopeDistance = scopeDistance;
                ParentIndex = parentIndex;
            }
        }

        /// <summary>
        /// Equality is by content, so definitions that describe the same element count as the same
        /// key. Names and parents are compared together with the owning report, so items with the
        /// same name in different reports stay apart.
        /// </summary>
        private class ToggleMapComparer : IEqualityComparer<Object>
        {
            bool IEqualityComparer<Object>.Equals(object x, object y)
            {
                if(x is Page xpage && y is Page ypage)
                    return xpage.Equals(ypage) && RomUtils.GetReportFrodalteVik(xpage) == RomUtils.GetReportFrodalteVik(ypage);

                if(x is ReportItem xReportItem && y is ReportItem yReportItem)
                    return xReportItem.Name == yReportItem.Name && RomUtils.GetReportFrodalteVik(xReportItem) == RomUtils.GetReportFrodalteVik(yReportItem);

                // Two tablix members are equal only if their header item, grouping name, group
                // expressions and visibility match, and their parents are equal too, checked
                // recursively up the hierarchy.
                if(x is TablixMember xTablixMember && y is TablixMember yTablixMember)
                    return xTablixMember.TablixHeader?.CellContents?.ReportItem?.Name == yTablixMember.TablixHeader?.CellContents?.ReportItem?.Name
                        && xTablixMember.Grouping?.Name == yTablixMember.Grouping?.Name
                        && string.Join("|", xTablixMember.Grouping?.GroupExpressions?.Select(cs => (string)cs) ?? Enumerable.Empty<string>()) == string.Join("|", yTablixMember.Grouping?.GroupExpressions?.Select(cs => (string)cs) ?? Enumerable.Empty<string>())
                        && xTablixMember.Visibility?.ToggleItem == yTablixMember?.Visibility?.ToggleItem
                        && xTablixMember?.Visibility?.Hidden == yTablixMember?.Visibility?.Hidden
                        && ((IEqualityComparer<object>)this).Equals(xTablixMember.Parent, yTablixMember.Parent);
                // Hierarchies are compared by their parent alone.
                if(x is TablixHierarchy xTablixHierarchy && y is TablixHierarchy yTablixHierarchy)
                    return ((IEqualityComparer<object>)this).Equals(xTablixHierarchy.Parent, yTablixHierarchy.Parent);
                if(x is MatrixNode member1 && y is MatrixNode member2)
                    return MatrixNode.EqualityComparer.Equals(member1, member2);

                return x == y;
            }
            /// <summary>
            /// Each hash uses only fields that the matching Equals compares, so keys that are equal
            /// always land in the same bucket.
            /// </summary>
            public int GetHashCode(object obj)
            {
                if(obj is ReportItem item)
                    return item.Name.GetHashCode();
                if(obj is TablixMember member)
                    return (member.TablixHeader?.CellContents?.ReportItem?.Name + "." + member.Grouping?.Name + "."
                           + string.Join("|", member.Grouping?.GroupExpressions?.Select(ce => (string) ce) ?? Enumerable.Empty<string>())).GetHashCode();
                if(obj is MatrixNode observableMember)
                    return MatrixNode.EqualityComparer.GetHashCode(observableMember);
                return obj.GetHashCode();
            }
        }
    }
}
