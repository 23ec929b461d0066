/*
 * Records layout facts for tablix hierarchy members: a size and a visibility for each level, plus
 * each member's span and start level. TablixLayoutInfo combines these to count how many levels a
 * member covers from a given index are visible or hidden. It also sums the sizes of visible levels
 * and lists those sizes in twips. The size and visibility arrays are indexed by the same level
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class TablixMemberInfo
    {
        private readonly int span;
        private readonly int startIndex;
        private bool hasFilters;

        public TablixMemberInfo(int span, int startIndex, bool hasFilters)
        {
            this.span = span;
            this.startIndex = startIndex;
            HasFilters = hasFilters;
        }

        public int Span => span;

        public int StartIndex => startIndex;

        public bool HasFilters
        {
            get => hasFilters;
            set => hasFilters = value;
        }
    }

    internal class TablixLayoutInfo
    {
        private readonly Length[] levelSizes;
        private readonly bool[] levelVisibilities;
        private readonly Dictionary<TablixMember, TablixMemberInfo> membersInfo;

        public TablixLayoutInfo(Length[] levelSizes, bool[] levelVisibilities, Dictionary<TablixMember, TablixMemberInfo> membersInfo)
        {
            this.levelSizes = levelSizes;
            this.levelVisibilities = levelVisibilities;
            this.membersInfo = membersInfo;
        }

        public Length[] LevelSizes => levelSizes;
        public bool[] LevelVisibilities => levelVisibilities;
        public Dictionary<TablixMember, TablixMemberInfo> MembersInfo => membersInfo;

        public int GetSpan(TablixMember member, int index, out int visibleSpan, out int hiddenSpan)
        {
            var info = MembersInfo[member];
            // When index lies past the member's start, only the remaining levels are counted: Span
            // 3, StartIndex 1 and index 2 give a span of 2, covering levels 2 and 3.
            var span = index > info.StartIndex ? info.Span - (index - info.StartIndex) : info.Span;
            hiddenSpan = 0; visibleSpan = 0;
            for (int current = index + span, innerIndex = index; innerIndex < current; innerIndex++)
            {
                if (LevelVisibilities[innerIndex]) visibleSpan++;
                else hiddenSpan++;
            }
            // Returns the full Span, not the trimmed count used for the out values.
            return info.Span;
        }

        public Length GetSize(int index, int span)
        {
            var end = index + span;
            var retVal = Length.Zero;
            for (var i = index; i < end; i++)
            {
                if (LevelVisibilities[i])
                    retVal += LevelSizes[i];
            }
            return retVal;
        }

        public int[] GetVisibleLevelSizes()
        {
            // Sizes are rounded to whole twips before hidden levels are filtered out by their
            // position.
            return LevelSizes.Select(a => (int)Math.Round(a.ToTwips()))
                .Where((a, b) => LevelVisibilities[b])
                .ToArray();
        }
    }
}
