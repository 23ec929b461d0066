/*
 * Design-time designer for the chart control: each designer verb and the context menu forward to a
 * command on the chart, and the chart calls back through RaiseChanging and RaiseChanged to report
 * its own edits. Initialize must run first, since it stores the chart and registers this designer
 * on it, and every later member uses that stored chart. Change and removal events from the
 * component change service watch the chart's data source and have the chart drop bindings that no
 * longer match it. Dispose clears the stored chart, after which those handlers do nothing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Internal
{
	internal sealed class ChartDesigner : ControlDesigner, SharpGraph.IChartDesigner
	{
		private SharpGraph sg;

		#region .ctor
		public ChartDesigner() : base()
		{
			// Verbs appear in this order; SR.GetString returns its argument unchanged, so the
			// captions are these literal English texts.
			DesignerVerb[] verbs = new DesignerVerb[]
		    {
				new DesignerVerb(SR.GetString("Load"),new EventHandler(OnLoadXML)),
				new DesignerVerb(SR.GetString("Save As"),new EventHandler(OnSaveXML)),
				new DesignerVerb(SR.GetString("Chart designer"),new EventHandler(OnCustomize)),
				new DesignerVerb(SR.GetString("Wizard"),new EventHandler(OnWizard)),
				new DesignerVerb(SR.GetString("Clear"),new EventHandler(OnClear))
		    };

			base.Verbs.AddRange(verbs); 
		}
		#endregion .ctor

		#region SharpGraph.ControlDesigner overrides

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			// The cast throws if the designer is attached to anything but a SharpGraph;
			// registering this designer on the chart lets it report its changes back through
			// RaiseChanging and RaiseChanged.
			sg = (SharpGraph) component;
			sg.CurrentDesigner = this;
  			base.Initialize(component); 
			// These handlers stay subscribed after Dispose, so each one tests the chart field for
			// null before doing any work.
			IComponentChangeService iccs = (IComponentChangeService) GetService(typeof(IComponentChangeService));
			iccs.ComponentChanged += new ComponentChangedEventHandler(iccs_ComponentChanged);
			iccs.ComponentRemoved += new ComponentEventHandler(iccs_ComponentRemoved);
		}

		[Obsolete]
		public override void OnSetComponentDefaults()
		{
			// A newly placed chart starts at 250 by 150 pixels and then loads the default template
			// through the New command.
			this.sg.Size = new Size(250, 150);
			this.InitializeFromDefaultTemplate();
		}
  
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.sg = null;
			}

			base.Dispose(disposing);
		}
		#endregion SharpGraph.ControlDesigner overrides

    #region designer verb handlers
    private void OnLoadXML(object sender,System.EventArgs e)
    {
      sg.DoCommand(UICommand.OpenXml);
    }

    private void OnSaveXML(object sender,System.EventArgs e)
    {
      sg.DoCommand(UICommand.SaveXml);
    }

    private void OnCustomize(object sender,System.EventArgs e)
    {
      sg.DoCommand(UICommand.Designer);
    }

    private void OnWizard(object sender,System.EventArgs e)
    {
      sg.DoCommand(UICommand.Wizard);
    }
	
    private void OnClear(object sender,System.EventArgs e)
    {
      sg.DoCommand(UICommand.Clear);
    }

    private void OnRefreshData(object sender,System.EventArgs e)
    {
      sg.DoCommand(UICommand.RefreshData);
    }
    
    #endregion designer verb handlers
    protected override void OnContextMenu(int x, int y)
    {
      // The chart handles the point first, then the base class shows the standard designer menu at
      // the same coordinates.
      sg.OnContextMenu(new Point(x,y));
      base.OnContextMenu(x,y);
    }

		private void InitializeFromDefaultTemplate()
		{
			sg.DoCommand(UICommand.New);
		}

		#region IChartDesigner Members

		public void RaiseChanging()
		{
			// Passing no member descriptor reports the component as a whole changing, not one
			// named property.
			base.RaiseComponentChanging(null);
		}

		public void RaiseChanged()
		{
			RaiseComponentChanged(null, 1, null);
		}

		#endregion

		#region private void iccs_ComponentChanged(object sender, ComponentChangedEventArgs e)
		private void iccs_ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if(sg != null)
			{
				// Only edits to the component currently used as the data source trigger the check;
				// edits to other components leave the bindings alone.
				if(e.Component == sg.DataSource)
				{
					ClearInvalidBindings();
				}
			}
		}
		#endregion iccs_ComponentChanged

		#region private void iccs_ComponentRemoved(object sender, ComponentEventArgs e)
		private void iccs_ComponentRemoved(object sender, ComponentEventArgs e)
		{
			if(sg != null)
			{
				if(e.Component == sg.DataSource)
				{
					object oldDataSource = sg.DataSourceDirect;
					// The field is cleared before the check, so the chart validates its bindings
					// against no data source at all; the old value is then put back and cleared
					// again, leaving the chart with no data source afterwards.
					sg.DataSourceDirect = null;
					// we pass this point only if datasource was removed.
					ClearInvalidBindings();
					sg.DataSourceDirect = oldDataSource;
					sg.DataSourceDirect = null;
				}
			}
		}
		#endregion iccs_ComponentRemoved

		#region private void ClearInvalidBindings()
		private void ClearInvalidBindings()
		{
			sg.ClearInvalidBindings();
		}
		#endregion ClearInvalidBindings

    #region Res utils class
    private static class SR
    {
      public static string GetString(string s)
      {
        // Identity mapping: the key is returned as the text, with no resource lookup.
        return s;
      }
    }

    private static class Res
    {
      public const string Designer_Verb_Load           = "Load";
      public const string Designer_Verb_SaveAs          = "Save As";
      public const string Designer_Verb_ChartDesigner   = "Chart designer";
      public const string Designer_Verb_Wizard          = "Wizard";
      public const string Designer_Verb_Clear           = "Clear";
    }
    #endregion Res utils class

	}
}
