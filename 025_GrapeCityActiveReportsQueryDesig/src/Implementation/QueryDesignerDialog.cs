/*
 * Hosts a browser-based query designer inside a modal window. The Query and Parameters properties
 * read and write one shared QueryDefinition, which ShowDialog hands to a new
 * QueryDesignerController. ShowDialog can wrap that controller with the owner control, picks an
 * unused local TCP port, and starts QueryDesignerLauncher there for the duration of the dialog. It
 * then shows an HtmlViewerForm pointed at the designer page. That form closes when the service
 * raises CloseDialogRequested.
 */
using System;
using System.Net.NetworkInformation;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation
{
    /// <summary>
    ///     Represents a dialog box that is used to construct and edit queries used for retrieving data from different data
    ///     sources.
    /// </summary>
    public class QueryDesignerDialog
    {
        static QueryDesignerDialog()
        {
            // Runs once, before the first use of the class, so the resource types are injected
            // before any dialog is built.
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(CommonResources), typeof(ParserResources), typeof(VQDResources));
        }

        /// <summary>
        ///     Gets or sets the query.
        /// </summary>
        public string Query
        {
            get { return _queryInfo.Query; }
            set { _queryInfo.Query = value; }
        }

        /// <summary>
        ///     Gets or sets the query parameters.
        /// </summary>
        public QueryParameterInfo[] Parameters
        {
            get { return _queryInfo.Parameters; }
            set { _queryInfo.Parameters = value; }
        }

        /// <summary>
        /// Every controller created by ShowDialog receives this same instance, so Query and
        /// Parameters set beforehand are what it starts from.
        /// </summary>
        private readonly QueryDefinition _queryInfo = new QueryDefinition();
        private readonly Assembly _queryDesignerAssembly = typeof(QueryDesignerDialog).Assembly;
        private readonly IQueryDesignerHost _host;
        /// <summary>
        /// Created on the first ShowDialog and reused afterwards; later calls only change its Url.
        /// </summary>
        private HtmlViewerForm _form;

        /// <summary>
        ///     Initializes a new instance of the <see cref="QueryDesignerDialog" /> class.
        /// </summary>
        /// <param name="host">query designer host.</param>
        public QueryDesignerDialog(IQueryDesignerHost host)
        {
            if (host == null) throw new ArgumentNullException("host");
            _host = host;
        }

        /// <summary>
        ///     Shows specified dialog.
        /// </summary>
        /// <param name="owner">owner form.</param>
        /// <param name="allowBackgoundThread">
        ///     shows dialog in background and waits when it will be closed,  without allow background
        ///     thread dialog will be shown in foreground.
        /// </param>
        /// <returns></returns>
        public DialogResult ShowDialog(Control owner, bool allowBackgoundThread = true)
        {
            // If no form is active, owner can still be null here.
            if (owner == null)
                owner = Form.ActiveForm;
            IQueryService queryDesignerSite = new QueryDesignerController(_host, _queryInfo);
            // With background threading disabled, the controller is wrapped together with the
            // owner control in a MarshaledQueryService.
            if (!allowBackgoundThread)
                queryDesignerSite = new MarshaledQueryService(queryDesignerSite, owner);
            int port = GetFreePort();
            var uri = string.Format("http://localhost:{0}/vqd/index.full.html", port);
            // Disposing the launcher when the modal form returns means it runs only while the
            // dialog is shown.
            using (QueryDesignerLauncher.Start(queryDesignerSite, port, _queryDesignerAssembly))
            {
                return OpenInternetExplorer(owner, uri, queryDesignerSite);
            }
        }

        private DialogResult OpenInternetExplorer(IWin32Window owner, string url, IQueryService queryDesignerSite)
        {
            if (_form == null)
            {
                Form ownerForm = owner as Form;
                // Walks up the Owner chain so the icon comes from the top-level form. The owner
                // passed to ShowDialog is not changed.
                while (ownerForm?.Owner != null)
                    ownerForm = ownerForm.Owner;
                // Falls back first to the form containing the control, then to the active form.
                // With none found, the dialog keeps its default icon.
                if (ownerForm == null)
                {
                    Control ownerControl = owner as Control;
                    if (ownerControl != null)
                        ownerForm = ownerControl.FindForm();
                }
                if (ownerForm == null)
                    ownerForm = Form.ActiveForm;
                _form = new HtmlViewerForm
                {
                    Width = 1200,
                    Height = 700,
                    Text = CommonResources.QueryDesignerTitle,
                    ShowInTaskbar = false
                };
                if (ownerForm != null)
                    _form.Icon = ownerForm.Icon;
            }
            _form.Url = url;
            // The event may be raised off the UI thread. BeginInvoke posts the close to the form's
            // own thread.
            Action<DialogResult> handler = (closeResult) =>
            {
                _form.BeginInvoke((Action) (() =>
                {
                    _form.DialogResult = closeResult;
                    _form.Close();
                }));
            };
            queryDesignerSite.CloseDialogRequested += handler;
            try
            {
                return _form.ShowDialog(owner);
            }
            finally
            {
                // Detaching on every exit path leaves the service with no handler that still
                // refers to this form.
                queryDesignerSite.CloseDialogRequested -= handler;
            }
        }

        private static int GetFreePort()
        {
            // This is a snapshot of ports with active TCP listeners.
            var portArray = (from n in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners()
                select n.Port).ToArray();
            // Scans upward from 7777 and returns the first port not listed. For example, if 7777
            // and 7778 are listening, the result is 7779.
            int firstPort = 7777;
            while (true)
            {
                if (portArray.All(a => a != firstPort))
                {
                    return firstPort;
                }
                firstPort++;
            }
        }
    }
}
