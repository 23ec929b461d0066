/*
 * Read-only view of a single group level's settings. Each property is read live from the COM
 * object. Integers go through Convert with the invariant culture. Booleans and bytes are unboxed
 * directly, so a value of another boxed type throws InvalidCastException.
 */
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal class GroupLevel : ComWrapper, IGroupLevel
	{
		internal GroupLevel(object unmanagedObject) : base(unmanagedObject)
		{
		}

		public bool SortOrder
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "SortOrder");
			}
		}

		public string ControlSource
		{
			get
			{
				return (string)AccessReflection.GetProperty(UnmanagedObject, "ControlSource");
			}
		}

		public int GroupOn
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "GroupOn"), CultureInfo.InvariantCulture);
			}
		}

		public int GroupInterval
		{
			get
			{
				return Convert.ToInt32(AccessReflection.GetProperty(UnmanagedObject, "GroupInterval"), CultureInfo.InvariantCulture);
			}
		}

		public byte KeepTogether
		{
			get
			{
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "KeepTogether");
			}
		}

		public bool GroupHeader
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "GroupHeader");
			}
		}

		public bool GroupFooter
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "GroupFooter");
			}
		}

	}
}
