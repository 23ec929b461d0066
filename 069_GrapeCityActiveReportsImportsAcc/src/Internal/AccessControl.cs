/*
 * Base class for controls that also expose a background color and a background style. Both values
 * are read live from the COM object through AccessReflection.
 */
using System;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal abstract class AccessControl : VisualControlBase, IBackgroundControl
	{
		protected AccessControl(object unmanagedObject)
			: base(unmanagedObject)
		{
		}

		public int BackColor
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "backColor"),
					System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public byte BackStyle
		{
			get
			{
				// Unboxing requires the property to come back as a boxed byte; any other type
				// throws InvalidCastException.
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "backStyle");
			}
		}
	}
}
