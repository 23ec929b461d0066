/*
 * Shows the query designer as a web page served from this machine and viewed in a modal
 * HtmlViewerForm. ShowDialog wraps the host and the shared QueryDefinition in a provider,
 * optionally marshaled to the owner's thread. It starts a local HTTP host on a free port and
 * points the form at it. The provider's CloseDialogRequested event ends the modal loop through
 * FinishModal. Query and Parameters read and write the same QueryDefinition the provider receives,
 * so values set before the call are what the designer sees, and edits are visible afterwards.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.QueryDesigner.Resources;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation
{
    /// <summary>
    /// Simple query designer dialog
    /// </summary>
    public class QueryDesignerDialog
    {
        /// <summary>
        /// Runs once before the type is first used, so the localized strings are registered before
        /// any dialog or parser code reads them.
        /// </summary>
        static QueryDesignerDialog()
        {
            LocalizedResourceManager.InjectTo(new[] {
                typeof(CommonResources),
                typeof(ParserResources), 
                typeof(VQDResources)
            });
        }

        public QueryDesignerDialog(IQueryDesignerHost host)
        {
            if (host == null) throw new ArgumentNullException("host");
            _host = host;
        }

        private readonly IQueryDesignerHost _host;

        private readonly QueryDefinition _queryInfo = new QueryDefinition();
        public string Query { get => _queryInfo.Query; set => _queryInfo.Query = value; }
        public QueryParameterInfo[] Parameters { get => _queryInfo.Parameters; set => _queryInfo.Parameters = value; }

        /// <summary>
        /// A null owner falls back to Form.ActiveForm, which can itself be null. The started host
        /// is disposed when the modal form returns, so the local server lives only while the dialog
        /// is shown.
        /// </summary>
        public DialogResult ShowDialog(Control owner, bool allowBackgoundThread = true)
        {
            if (owner == null)
                owner = Form.ActiveForm;

            IQueryDialog provider = new QueryDesignerInfoProvider(_host, _queryInfo);
            if (!allowBackgoundThread)
                provider = new MarshaledQueryService(provider, owner);
            var port = GetFreePort();
            var url = $"http://localhost:{port}/";

            using (QueryDesignerHost2.Start(provider, port, _queryDesignerAssembly))
                return OpenInternetExplorer(owner, url, provider);
        }

        private readonly Assembly _queryDesignerAssembly = typeof(QueryDesignerDialog).Assembly;

        private HtmlViewerForm _form;
        /// <summary>
        /// The HtmlViewerForm is built on the first call and reused afterwards; only Url is
        /// reassigned each time. The owner search climbs the Owner chain to the topmost form, then
        /// tries FindForm, then ActiveForm, and its result is used only to copy the icon.
        /// </summary>
        private DialogResult OpenInternetExplorer(IWin32Window owner, string url, IQueryDialog provider)
        {
            if (_form == null)
            {
                var ownerForm = owner as Form;
                while (ownerForm?.Owner != null)
                    ownerForm = ownerForm.Owner;
                if (ownerForm == null)
                {
                    if (owner is Control control)
                        ownerForm = control.FindForm();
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
            //move back to main thread and close browser window 
            Action<DialogResult> close = FinishModal;
            provider.CloseDialogRequested += close;
            try
            {
                return _form.ShowDialog(owner);
            }
            finally
            {
                // Unsubscribing in finally keeps the handler attached only for this modal loop,
                // even when ShowDialog throws.
                provider.CloseDialogRequested -= close;
            }
        }

        /// <summary>
        /// Scans upward from 7777 and returns the first port with no active TCP listener; with
        /// listeners on 7777 and 7778 it returns 7779. The port is only checked, not reserved.
        /// </summary>
        private static int GetFreePort()
        {
            int port;
            var availableConnections = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(c => c.Port).ToArray();
            for (port = 7777; !availableConnections.All(p => p != port); port++)
            {
            }

            return port;
        }

        private void FinishModal(DialogResult closeResult)
        {
            // BeginInvoke queues the close on the form's thread; setting DialogResult before Close
            // makes ShowDialog return that value.
            _form.BeginInvoke(new Action(() =>
            {
                _form.DialogResult = closeResult;
                _form.Close();
            }));
        }
    }
}
