/*
 * Design-time designer for a web viewer control. It renders a placeholder box with the control's
 * size, inline styles and hint text chosen by viewer type, and it re-renders on each component
 * change. Initialize must run first: it captures the control, gives it default dimensions, and
 * passes the containing project to GlobalAsaxEditor, WebConfigEditor and LicensesLicxEditor. It
 * then saves each unsaved open document. The static constructor swaps the Resources class's
 * manager for the embedded one before any text is read.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;

namespace GrapeCity.ActiveReports.Web.Design
{
    public sealed class WebViewerDesigner : System.Web.UI.Design.ControlDesigner
    {
        /// <summary>
        /// Compared with the control's ViewerType, which is read by reflection, to choose the hint
        /// text.
        /// </summary>
        private const int AcrobatReaderViewerType = 2;

        /// <summary>
        /// Set in Initialize; while it is still null, rendering fails and the catch shows error
        /// HTML instead.
        /// </summary>
        private WebControl _viewer;

        static WebViewerDesigner()
        {
            GrapeCity.ActiveReports.Web.Design.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources));
        }

        public WebViewerDesigner()
        {
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            // Marking the designer's tag dirty flags the control's markup for persistence before
            // the view is redrawn.
            Tag.SetDirty(true);
            UpdateDesignTimeHtml();
            base.OnComponentChanged(sender, ce);
        }

        public override string GetDesignTimeHtml()
        {
            try
            {
                StringBuilder html = new StringBuilder();
                html.Append("<div name=\"").Append(_viewer.ID).Append("\" ");
                html.Append("id=\"").Append(_viewer.ClientID).Append("\" ");
                html.Append("style=\"");
                html.Append("width: ").Append(_viewer.Width.ToString()).Append("; ");
                html.Append("height: ").Append(_viewer.Height.ToString()).Append("; ");
                html.Append("overflow: hidden;");
                // Inline style entries come after the fixed width, height and overflow, so a
                // same-named entry overrides those values in CSS.
                foreach (object key in _viewer.Style.Keys)
                {
                    string name = key.ToString();
                    string value = _viewer.Style[name];
                    html.Append(name + ": " + value + "; ");
                }
                html.Append("\">");

                StringBuilder hint = new StringBuilder();
                hint.Append(Resources.WebViewerDesigner_SpeicifyReport).Append("<br>");
                // ViewerType is unboxed to int, so the control needs that property with an
                // int-backed value; otherwise the exception goes to the catch.
                if ((int)_viewer.GetType().GetProperty("ViewerType").GetValue(_viewer) == AcrobatReaderViewerType)
                {
                    hint.Append(Resources.WebViewerDesigner_HintAcrobatViewer);
                }
                else
                {
                    hint.Append(Resources.WebViewerDesigner_HintHtmlViewer);
                }

                // The header shows the control's type name and site name, and the hint is inserted
                // as HTML without escaping.
                html.AppendFormat("<table cellpadding=4 cellspacing=0 style=\"height:100%;width:100%;font:messagebox;color:buttontext;background-color:buttonface;\">\r\n<tr><td><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n<tr style=\"height: 100%;\"><td style=\"vertical-align: top;\">{2}</td></tr>\r\n</table>", _viewer.GetType().Name, _viewer.Site.Name, hint);
                html.Append("</div>");
                return html.ToString();
            }
            catch (Exception exception)
            {
                // Any rendering failure, such as a missing site or property, shows the exception
                // message in the standard placeholder.
                return GetErrorDesignTimeHtml(exception);
            }
        }

        protected override string GetErrorDesignTimeHtml(Exception exception)
        {
            return CreatePlaceHolderDesignTimeHtml("<b>" + exception.Message + "</b>");
        }

        public override bool AllowResize
        {
            get { return true; }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Non-WebControl components are rejected with a localized message after base
            // initialization has already run.
            if (!(component is WebControl))
            {
                throw new ArgumentException(Resources.WebViewerDesigner_InvalidControl, "component");
            }
            _viewer = (WebControl)component;
            // Empty sizes get defaults, so the placeholder always has visible dimensions.
            if (_viewer.Width.IsEmpty)
            {
                _viewer.Width = new Unit("345px");
            }
            if (_viewer.Height.IsEmpty)
            {
                _viewer.Height = new Unit("100px");
            }

            EnvDTE.ProjectItem projectItem = _viewer.Site.GetService(typeof(EnvDTE.ProjectItem)) as EnvDTE.ProjectItem;
            // DTE is requested under both service types and may still be null; only the document
            // save below checks for null.
            EnvDTE._DTE dte = _viewer.Site.GetService(typeof(EnvDTE._DTE)) as EnvDTE._DTE ?? _viewer.Site.GetService(typeof(EnvDTE.DTE)) as EnvDTE._DTE;
            // Without a ProjectItem service, no project files are edited and only the resize event
            // is raised.
            if (projectItem != null)
            {
                EnvDTE.Project project = projectItem.ContainingProject;
                (project.Object as VsWebSite.VSWebSite)?.WaitUntilReady();
                GlobalAsaxEditor.AddBackendInitialization(dte, project, new FileSystem());
                WebConfigEditor.EditConfig(dte, project, null);
                LicensesLicxEditor.EditLicx(dte, project);
                if (dte != null)
                {
                    // Every open document with unsaved changes is saved, not only those the
                    // editors above touched.
                    foreach (EnvDTE.Document document in dte.Documents.Cast<EnvDTE.Document>().Where(d => !d.Saved))
                    {
                        document.Save("");
                    }
                }
            }
            // Raised after the default size may have been applied above.
            RaiseResizeEvent();
        }
    }
}
