/*
 * Carries one integer position as event data for events that report where an item is.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal class IndexEventArgs : EventArgs {
        public IndexEventArgs(int index) {
            this.Index = index;
        }

        public int Index { get; private set; }
    }
}
