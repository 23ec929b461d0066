/*
 * A Description attribute that looks up its text by resource name on every read, so it follows the
 * current UI culture; an unknown name yields null.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	[global::System.AttributeUsage(AttributeTargets.All)]
	internal class DescriptionRes : DescriptionAttribute
	{
		internal DescriptionRes(string resourceName)
		{
			this._resourceName = resourceName;
		}

		public override string Description
		{
			get
			{
				return Properties.Resources.ResourceManager.GetString(this._resourceName);
			}
		}

		private readonly string _resourceName;
	}
}
