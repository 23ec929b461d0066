/*
 * Base for COM-backed report elements that exposes visibility, name and special effect. Each
 * property is read fresh through AccessReflection and unboxed directly, so a value of another type
 * throws InvalidCastException.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
	internal abstract class AccessControlBase : ComWrapper, IVisibleItem
	{
		protected AccessControlBase(object unmanagedObject)
			: base(unmanagedObject)
		{
		}

		public bool Visible
		{
			get
			{
				return (bool)AccessReflection.GetProperty(UnmanagedObject, "Visible");
			}
		}

		public string Name
		{
			get
			{
				return (string)AccessReflection.GetProperty(UnmanagedObject, "Name");
			}
		}

		/// <summary>
		/// Virtual so that subclasses can read this value differently.
		/// </summary>
		public virtual byte SpecialEffect
		{
			get
			{
				return (byte)AccessReflection.GetProperty(UnmanagedObject, "SpecialEffect");
			}
		}
	}
}
