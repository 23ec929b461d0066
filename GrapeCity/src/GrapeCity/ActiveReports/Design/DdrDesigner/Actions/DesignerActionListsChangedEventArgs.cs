using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Provides data for the <see cref="DesignerActionService.DesignerActionListsChanged"/> event.
    /// </summary>
    public sealed class DesignerActionListsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Fixed at construction. No argument is validated, so any of these may be null.
        /// </summary>
        private readonly DesignerActionListCollection actionLists;
        private readonly DesignerActionListsChangedType changeType;
        private readonly object relatedObjects;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionListsChangedEventArgs"/> class.
        /// </summary>
        /// <param name="relatedObject">The object the changed action lists belong to.</param>
        /// <param name="changeType">The kind of change.</param>
        /// <param name="actionLists">The action lists that changed.</param>
        public DesignerActionListsChangedEventArgs(object relatedObject, DesignerActionListsChangedType changeType, DesignerActionListCollection actionLists)
        {
            this.relatedObjects = relatedObject;
            this.changeType = changeType;
            this.actionLists = actionLists;
        }

        /// <summary>
        /// Gets the action lists that changed.
        /// </summary>
        public DesignerActionListCollection ActionLists => actionLists;

        /// <summary>
        /// Gets the kind of change.
        /// </summary>
        public DesignerActionListsChangedType ChangeType => changeType;

        /// <summary>
        /// Gets the object the changed action lists belong to.
        /// </summary>
        public object RelatedObject => relatedObjects;
    }
}
