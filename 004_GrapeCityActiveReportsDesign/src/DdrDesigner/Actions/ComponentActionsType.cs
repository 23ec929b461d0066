using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
	/// <summary>
	/// Defines identifiers that specify the availability of actions for the design surface.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ComponentActionsType
	{
		/// <summary>
		/// No action list is defined.
		/// </summary>
		All = 0,
		/// <summary>
		/// Action Lists for components.
		/// </summary>
		Component = 1,
		/// <summary>
		/// Action Lists for services.
		/// </summary>
		Service = 2,
	}
}
