/*
 * An attribute that holds a condition delegate. The constructor rejects null, so Condition is
 * never null.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class ConditionalBrowsableAttribitue : Attribute
	{
		public ConditionalBrowsableAttribitue(Func<bool> condition)
		{
			if (condition == null)
				throw new ArgumentNullException("condition");
			Condition = condition;
		}

		public Func<bool> Condition { get; private set; }
	}
}
