/*
 * Names a member so a handler can supply its Description, which the constructor leaves null.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class MemberDescriptionEventArgs : EventArgs
	{
		public object Member;
		public string Name;
		public string Description;

		public MemberDescriptionEventArgs(object member, string name)
		{
			Member = member;
			Name = name;
		}
	}
}
