/*
 * Wraps an IComponent in an IComponent of its own, forwarding Dispose and Site to it. Name, Top,
 * Left, BringToFront and SendToBack go through Utils helpers with ARControl as the type argument.
 * Dispose and Site accept a null wrapped component.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper
{
	internal class ControlWrapper : IComponent
	{
		public readonly IComponent Component;

		public ControlWrapper(IComponent control)
		{
			Component = control;
		}

		public void Dispose()
		{
			// Disposes the wrapped component first, then raises this wrapper's own Disposed event
			// with the wrapper as the sender.
			Component?.Dispose();

			if (Disposed != null)
			{
				Disposed(this, EventArgs.Empty);
			}
		}

		public ISite Site
		{
			get
			{
				return Component?.Site;
			}
			set
			{
				// With no wrapped component, setting Site does nothing and reading it returns
				// null.
				if (Component != null)
				{
					Component.Site = value;
				}
			}
		}

		public event EventHandler Disposed;

		public string Name
		{
			get
			{
				GrapeCity.ActiveReports.SectionReportModel.ARControl control = null;
				return Utils.GetPropertyValue<GrapeCity.ActiveReports.SectionReportModel.ARControl,string>(Component,_ => control.Name);
			}
		}

		public float Top
		{
			get
			{
				GrapeCity.ActiveReports.SectionReportModel.ARControl control = null;
				return Utils.GetPropertyValue<GrapeCity.ActiveReports.SectionReportModel.ARControl,float>(Component,_ => control.Top);
			}
		}

		public float Left
		{
			get
			{
				GrapeCity.ActiveReports.SectionReportModel.ARControl control = null;
				return Utils.GetPropertyValue<GrapeCity.ActiveReports.SectionReportModel.ARControl,float>(Component,_ => control.Left);
			}
		}

		public void BringToFront()
		{
			GrapeCity.ActiveReports.SectionReportModel.ARControl control = null;
			Utils.CallMethod<GrapeCity.ActiveReports.SectionReportModel.ARControl>(Component, _ => control.BringToFront());
		}

		public void SendToBack()
		{
			GrapeCity.ActiveReports.SectionReportModel.ARControl control = null;
			Utils.CallMethod<GrapeCity.ActiveReports.SectionReportModel.ARControl>(Component, _ => control.SendToBack());
		}
	}
}
