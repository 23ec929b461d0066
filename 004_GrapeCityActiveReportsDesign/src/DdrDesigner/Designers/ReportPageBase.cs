/*
 * Designer page base that ties a page to one report designer: it caches the designer, the report
 * component it edits, a property provider for that report and the master content service. When
 * requested, it also stacks its child controls vertically. The two shadow-property setters write
 * values through the designer's shadow descriptors, either directly by name or by walking a nested
 * descriptor path down to the owning object.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
   internal partial class ReportPageBase : DesignerActionPage
   {
      /// <summary>
      /// Passing false for createStackLayoutManager lets a derived page supply its own layout. When
      /// true, the vertical stack manager is added to ComponentsToDispose so it is disposed
      /// together with the page.
      /// </summary>
      protected ReportPageBase(ReportDesigner designer, bool createStackLayoutManager = true)
         : base(designer.Component.Site, "")
      {
         _reportDesigner = designer;
         _report = (Report)designer.Component;
         _properties = PropertyItemProvider.Create(_report);
         if (createStackLayoutManager)
         {
            var slm = new StackLayoutManager(this, ServiceProvider)
            {
               Direction = StackLayoutDirection.Vertical
            };
            ComponentsToDispose.Add(slm);
         }
         // The service lookup is skipped when no service provider is available, which leaves
         // MasterContentService null.
         if (ServiceProvider != null)
         {
            _masterContentService = ServiceProvider.GetService(typeof(IMasterContentService)) as IMasterContentService;
         }
      }

      public Report Report
      {
         get { return _report; }
      }

      protected ReportDesigner ReportDesigner
      {
         get { return _reportDesigner; }
      }

      protected PropertyItemProvider Properties
      {
         get { return _properties; }
      }

		public ControlRendering ControlRendering
		{
			get
			{
            // A new ControlRendering is constructed on every read of this property.
            return new ControlRendering(this.ServiceProvider, null);
			}
		}

		/// <summary>
		/// Does nothing when the designer has no shadow property of that name; otherwise the value
		/// is written to the designer's component.
		/// </summary>
		public void SetShadowProperty(string property, object value)
      {
         PropertyDescriptor pd = this.ReportDesigner.ShadowProperties[property];

         if (pd == null)
            return;

         pd.SetValue(this.ReportDesigner.Component,value);
      }

      /// <summary>
      /// Walks the path from a shadow property through child descriptors. For {"A","B","C"}, it
      /// reads A from the report, then reads B from that value, then sets C on B's value. A missing
      /// descriptor, a missing child collection or a null intermediate value ends the call without
      /// setting anything.
      /// </summary>
      public void SetNestedShadowProperty(string[] path, object value)
      {
         if (path == null || path.Length == 0)
            return;

         PropertyDescriptor pd = this.ReportDesigner.ShadowProperties[path[0]];

         if (pd == null)
            return;

         Object owner = pd.GetValue(this.Report);

         if (owner == null)
            return;

         for (int i = 1; i < path.Length; i++)
         {
            PropertyDescriptorCollection childs = pd.GetChildProperties();

            if (childs == null)
               return;

            pd = childs[path[i]];

            if (pd == null)
               return;

            // The last descriptor is not read, so owner stays the object that holds it and the
            // final SetValue targets that parent.
            if (i < (path.Length - 1))
               owner = pd.GetValue(owner);

            if (owner == null)
               return;
         }

         pd.SetValue(owner, value);
      }

      public IMasterContentService MasterContentService
      {
         get
         {
            return _masterContentService;
         }
      }
   }
}
