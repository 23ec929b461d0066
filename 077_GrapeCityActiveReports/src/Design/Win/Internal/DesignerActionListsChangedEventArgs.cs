using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

    /// <summary>
    /// Provides data for the DesignerActionListsChanged event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class DesignerActionListsChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// An immutable record of one change: the affected object, the kind of change and the lists
        /// involved. The service raises it with the component as the related object.
        /// </summary>
        private DesignerActionListCollection actionLists;
        private DesignerActionListsChangedType changeType;
        private object relatedObjects;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionListsChangedEventArgs"/> class.
        /// </summary>
        /// <param name="relatedObject">The object that is related to the change for which these event data are being provided.</param>
        /// <param name="changeType"><see cref="DesignerActionListsChangedType">DesignerActionListsChangedType</see> that provides information about the type of change that has occurred and about the object to which the change happened.</param>
        /// <param name="actionLists"><see cref="DesignerActionListCollection">DesignerActionListCollection</see> that represents the changed action lists.</param>
        public DesignerActionListsChangedEventArgs(
            object relatedObject,
            DesignerActionListsChangedType changeType,
            DesignerActionListCollection actionLists)
        {
            // Values are stored as given; a null list collection or a null related object is not
            // rejected.
            this.relatedObjects = relatedObject;
            this.changeType = changeType;
            this.actionLists = actionLists;
        }

        /// <summary>
        /// Gets a <see cref="DesignerActionListCollection">DesignerActionListCollection</see> of <see cref="DesignerActionList">DesignerActionLists</see>.
        /// </summary>
        public DesignerActionListCollection ActionLists
        {
            get
            {
                return this.actionLists;
            }
        }

        /// <summary>
        /// Gets a designer action list changed type value indicating what changed on an object.
        /// </summary>
        public DesignerActionListsChangedType ChangeType
        {
            get
            {
                return this.changeType;
            }
        }

        /// <summary>
        /// Gets the object that is related to the change indicated by a <see cref="DesignerActionListsChangedType">DesignerActionListsChangedType</see>.
        /// </summary>
        public object RelatedObject
        {
            get
            {
                return this.relatedObjects;
            }
        }
    }
}
