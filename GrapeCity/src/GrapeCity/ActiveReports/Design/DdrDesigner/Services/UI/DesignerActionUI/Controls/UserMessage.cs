/*
 * Carries a message kind, its text and the control it concerns; equality is based on kind and text
 * only.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	public struct UserMessage
	{
		private readonly MessageKind _kind;
		private readonly String _message;
		private readonly Control _affectedControl;

		/// <summary>
		/// Holds the struct's default value: the default MessageKind, a null Message and a null
		/// AffectedControl, because the constructor's null check is bypassed.
		/// </summary>
		public static UserMessage None;

		public UserMessage(MessageKind kind, String message, Control affectedControl)
		{
			if (affectedControl == null)
			{
				throw new ArgumentNullException("affectedControl");
			}
			_affectedControl = affectedControl;
			_kind = kind;
			_message = message;
		}


		public MessageKind Kind
		{
			get { return _kind; }
		}

		public String Message
		{
			get { return _message; }
		}

		public Control AffectedControl
		{
			get { return _affectedControl; }
		}

		public override bool Equals(Object obj)
		{
			return obj is UserMessage && Equals((UserMessage)obj);
		}

		private bool Equals(UserMessage other)
		{
			return Equals(this, other);
		}

		/// <summary>
		/// AffectedControl is ignored, so messages with the same kind and text on different
		/// controls compare equal; the text is compared ordinally.
		/// </summary>
		private static bool Equals(UserMessage x, UserMessage y)
		{
			if (x.Kind == y.Kind)
			{
				if (String.Equals(x.Message, y.Message))
				{
					return true;
				}
			}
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

		public override int GetHashCode()
		{
			if (Message != null)
			{
				// Uses the same two members as Equals, so equal messages get equal hashes; a null
				// Message hashes on the kind alone.
				return ((int)Kind) ^ Message.GetHashCode();
			}
			return (int)Kind;
		}
	}
}
