/*
 * Reads the properties of one report section, adding page, height, color and layout flags to the
 * name, visibility and effect inherited from AccessControlBase. OpenControlCollection returns a
 * new ControlCollection on each call, and the caller must dispose it. Height and BackColor are
 * converted with the invariant culture, while the flags are unboxed directly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal class Section2 : AccessControlBase, ISection
	{
		public Section2(object unmanagedSectionObject)
			: base(unmanagedSectionObject)
		{
		}
		#region ISection Members

		public byte ForceNewPage
		{
			get
			{
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "ForceNewPage");
			}
		}

		public bool RepeatSection
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "RepeatSection");
			}
		}

		public int Height
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "Height"), CultureInfo.InvariantCulture);
			}
		}

		public int BackColor
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "BackColor"), CultureInfo.InvariantCulture);
			}
		}

		public bool KeepTogether
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "KeepTogether");
			}
		}

		public bool CanShrink
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "CanShrink");
			}
		}

		public IControlCollection OpenControlCollection()
		{
			return new ControlCollection(AccessReflection.GetProperty(this.UnmanagedObject, "Controls"));
		}

		#endregion
	}
}
