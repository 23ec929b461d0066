/*
 * Holds a message kind and text, together with the control the message concerns. Equals, the ==
 * and != operators and GetHashCode use only Kind and Message, so messages for different controls
 * compare equal. The constructor rejects a null control, but None and default(UserMessage) carry a
 * null control and a null message.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// A lightweight message type.
	/// </summary>
    public partial struct UserMessage 
    {
        private readonly MessageKind _kind;
        private readonly string _message;
        private readonly Control _affectedControl;

        /// <summary>
        /// Left at the struct's default value, so its Message and AffectedControl are null.
        /// </summary>
        public static UserMessage None;

        public UserMessage(MessageKind kind, string message, Control affectedControl)
        {
            if (affectedControl == null)
                throw new ArgumentNullException("affectedControl");
            _affectedControl = affectedControl;
            _kind = kind;
            _message = message;
        }

        public MessageKind Kind
        {
            get
            {
                return _kind;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }

        public Control AffectedControl
        {
            get
            {
                return _affectedControl;
            }
        }

        public override bool Equals(object obj)
        {
            return (obj is UserMessage) && this.Equals((UserMessage)obj);
        }

        private bool Equals(UserMessage peer)
        {
            return Equals(this, peer);
        }

        /// <summary>
        /// The static String.Equals is ordinal and treats two null messages as equal;
        /// AffectedControl is not compared.
        /// </summary>
        private static bool Equals(UserMessage a, UserMessage b)
        {
            if (a.Kind == b.Kind)
                if (String.Equals(a.Message, b.Message))
                    return true;
            return false;
        }

        public static bool operator ==(UserMessage a, UserMessage b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(UserMessage a, UserMessage b)
        {
            return !Equals(a, b);
        }

        /// <summary>
        /// Uses the same two fields as Equals, so equal messages always hash alike; a null message
        /// hashes to the numeric Kind alone.
        /// </summary>
        public override int GetHashCode()
        {
            // poor man's hashing...
            if (Message != null)
                return (int)Kind ^ Message.GetHashCode();
            else
                return (int)Kind;
        }
    }
}
