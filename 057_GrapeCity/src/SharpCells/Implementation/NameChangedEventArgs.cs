/*
 * Carries the previous and new name of something that was renamed.
 */
namespace GrapeCity.SharpCells.Implementation
{
    using System;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class NameChangedEventArgs : EventArgs
    {
        public string NewName;
        public string OldName;

        public NameChangedEventArgs(string oldName, string newName)
        {
            this.NewName = newName;
            this.OldName = oldName;
        }
    }
}
