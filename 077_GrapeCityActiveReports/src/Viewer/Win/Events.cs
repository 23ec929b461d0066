using GrapeCity.Viewer.Common.Model.Interactivity;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// Arguments of a HyperLink event
    /// </summary>
    public sealed class HyperLinkEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="button">Mouse button value of the currently raised event</param>
        /// <param name="hyperLink">link string corresponding to the link clicked by the user</param>
        public HyperLinkEventArgs(MouseButtons button, string hyperLink)
        {
            // Both flags start false, and event handlers set them to change what the viewer does
            // with the link.
            CreateNewTab = false;
            Handled = false;
            Button = button;
            // HyperLink has a public setter, so a handler can replace the link that the viewer
            // acts on.
            HyperLink = hyperLink;
        }

        /// <summary>
        /// Mouse button value of the currently raised event
        /// </summary>
        public MouseButtons Button { get; private set; }

        /// <summary>
        /// Link string corresponding to the mouse location.
        /// </summary>
        public string HyperLink { get; set; }

        /// <summary>
        /// Whether the viewer should opening a link or not if the user sets this property to true.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Whether the viewer should create a new tab for 'Open Link' action in a single tabbed viewer
        /// </summary>
        public bool CreateNewTab { get; set; }
    }

    /// <summary>
    /// Arguments of an Generic Action Event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class GenericActionEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="button">Mouse button value of the currently raised event.</param>
        /// <param name="action">Action descriptor.</param>
        public GenericActionEventArgs(MouseButtons button, IAction action)
        {
            // Unlike HyperLinkEventArgs, this type does not derive from EventArgs. Handled starts
            // false, and Button and Action are fixed at construction.
            Button = button;
            Action = action;
        }

        /// <summary>
        /// Mouse button value of the currently raised event.
        /// </summary>
        public MouseButtons Button { get; private set; }

        /// <summary>
        /// Interactivity action.
        /// </summary>
        public IAction Action { get; private set; }

        /// <summary>
        /// Whether the viewer should use action or not if the user sets this property to <c>true</c>.
        /// </summary>
        public bool Handled { get; set; }
    }
}
