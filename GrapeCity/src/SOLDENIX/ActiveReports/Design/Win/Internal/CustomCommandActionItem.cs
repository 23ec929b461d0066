/*
 * Extends the command item with a parent command ID and an icon, both plain settable values.
 * InferCommandItems creates this type when a method's UICommandAttribute uses the custom command
 * group GUID. It fills ParentCommandID and Icon only when that attribute is a
 * UICustomCommandAttribute.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
    /// <summary>
    /// A command item for custom commands that carries a parent command id and an icon.
    /// </summary>
    internal sealed class CustomCommandActionItem : CommandActionItem
    {

        #region Context Command State Members
        int _parentCommandID;
        Image _image;
        #endregion Context Command State Members

        public CustomCommandActionItem(DesignerActionList list, string name, string displayName, Guid commandGuid, int commandId, CommandHandler handler)
            : base(list, name, displayName, commandGuid, commandId, handler)
        {
        }

        public CustomCommandActionItem(DesignerActionList list, string name, string displayName, Guid commandGuid, int commandId, CommandHandler handler, CommandStateProvider callback)
            : base(list, name, displayName, commandGuid, commandId, handler, callback)
        {
        }

        /// <summary>
        /// Stays 0 when InferCommandItems finds no nonzero ParentCommandId on the attribute.
        /// </summary>
        public int ParentCommandID
        {
            get
            {
                return _parentCommandID;
            }
            set
            {
                _parentCommandID = value;
            }
        }

        /// <summary>
        /// Set by InferCommandItems to a Bitmap from the image attribute's resource, made
        /// transparent in the attribute's color unless that color is Color.Transparent; stays null
        /// with no image attribute.
        /// </summary>
        public Image Icon
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }
    }
}
