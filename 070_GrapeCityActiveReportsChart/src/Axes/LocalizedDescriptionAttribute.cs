/*
 * Swaps an attribute's description text for a resource string on the first read of Description,
 * using the constructor text as the resource key.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Globalization;

namespace GrapeCity.ActiveReports.Chart.Axes
{
	/// <exclude/>
	[AttributeUsage( AttributeTargets.All )]
	internal class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		static LocalizedDescriptionAttribute()
		{
			ce.InjectTo( typeof( strings ) );
		}
		private bool descriptionLoaded = false;
		public LocalizedDescriptionAttribute( string description ) : base( description ) { }

		public override string Description
		{
			get
			{
				if ( !this.descriptionLoaded )
				{
					// Setting the flag first means the lookup runs only once; a missing key leaves
					// Description null for all later reads.
					this.descriptionLoaded = true;
					this.DescriptionValue = strings.ResourceManager.GetString( base.Description );
				}
				return base.Description;
			}
		}
		
	}
}
