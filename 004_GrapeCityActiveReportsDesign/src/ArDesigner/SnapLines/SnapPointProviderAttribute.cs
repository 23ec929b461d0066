/*
 * Class-level attribute naming the type that supplies snap points for the decorated class. Only
 * one is allowed per class, subclasses inherit it, and the constructor rejects a null type with
 * ArgumentNullException.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	internal sealed class SnapPointProviderAttribute : Attribute
	{
		#region Private fields
		private readonly Type _providerType;
		#endregion

		#region Ctors
		public SnapPointProviderAttribute(Type providerType)
		{
			if (providerType == null)
			{
				throw new ArgumentNullException("providerType");
			}
			_providerType = providerType;
		}
		#endregion

		#region Props
		public Type ProviderType
		{
			get
			{
				return _providerType;
			}
		}
		#endregion
	}
}
