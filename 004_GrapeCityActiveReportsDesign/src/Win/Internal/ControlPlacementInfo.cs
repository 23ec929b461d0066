/*
 * Carries the inputs for placing a new control: a behavior service, the control's type, design
 * position and size, a service provider and a name, with no logic of its own.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ControlPlacementInfo
	{
		public BehaviorService BehaviorService { get; set; }
		public Type ObjectType { get; set; }
		public DesignPoint DesignPoint { get; set; }
		public IServiceProvider ServiceProvider { get; set; }
		public DesignSize DesignSize { get; set; }
		public string Name { get; set; }
	}
}
