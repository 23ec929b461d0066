/*
 * An immutable message holding a kind, its text, and the control it concerns; that control must
 * not be null. Equality and the hash use only the kind and the text. Two messages that differ only
 * in their control therefore compare equal.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	public partial struct UserMessage
	{
		public UserMessage(MessageKind kind, string message, Control affectedControl)
		{
			if (affectedControl == null)
			{
				throw new ArgumentNullException("affectedControl");
			}
			this._affectedControl = affectedControl;
			this._kind = kind;
			this._message = message;
		}

		public MessageKind Kind
		{
			get
			{
				return this._kind;
			}
		}

		public string Message
		{
			get
			{
				return this._message;
			}
		}

		public Control AffectedControl
		{
			get
			{
				return this._affectedControl;
			}
		}

		public override bool Equals(object obj)
		{
			return obj is UserMessage && this.Equals((UserMessage)obj);
		}

		private bool Equals(UserMessage userMsg)
		{
			return UserMessage.Equals(this, userMsg);
		}

		private static bool Equals(UserMessage a, UserMessage b)
		{
			// The static string.Equals treats two null texts as equal and a null against a
			// non-null text as unequal.
			return a.Kind == b.Kind && string.Equals(a.Message, b.Message);
		}

		public static bool operator ==(UserMessage a, UserMessage b)
		{
			return UserMessage.Equals(a, b);
		}

		public static bool operator !=(UserMessage a, UserMessage b)
		{
			return !UserMessage.Equals(a, b);
		}

		public override int GetHashCode()
		{
			if (this.Message != null)
			{
				// Excludes the control just as equality does, so equal messages always hash alike.
				// A null text hashes to the kind's integer value alone.
				return (int)this.Kind ^ this.Message.GetHashCode();
			}
			return (int)this.Kind;
		}
	}
}
