// Written for the build: the small window SlpClient.RestartService shows while it restarts the
// SLP server's Windows service (Slp5Service, or MT800Service in the Silk version, as the server
// host names them). Only the members SlpClient uses.
using System;
using System.ServiceProcess;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.AppLogic
{
    public class RestartService : Form
    {
        private readonly SlpClient m_SlpClient;
        private readonly Label m_Label = new Label();

        /// <summary>True once the service has stopped and is running again.</summary>
        public bool IsRestartSuccess { get; private set; }

        public RestartService(SlpClient slpClient)
        {
            m_SlpClient = slpClient;
            Text = SlpApp.theApp.sSoftName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            Width = 360;
            Height = 120;
            m_Label.Dock = DockStyle.Fill;
            m_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_Label.Text = ResourceManage.GetString("There Will be Restart Service, Please wait a minute");
            Controls.Add(m_Label);
            Shown += (s, e) => { Application.DoEvents(); Execute(true); Close(); };
        }

        /// <summary>
        /// Stops the service, waits until it has stopped, starts it and waits until it runs.
        /// A failure leaves IsRestartSuccess false; bShowError shows its message.
        /// </summary>
        public void Execute(bool bShowError)
        {
            IsRestartSuccess = false;
            try
            {
                using (ServiceController service = new ServiceController(SlpApp.theApp.m_bIsSilkVersion ? "MT800Service" : "Slp5Service"))
                {
                    TimeSpan timeout = TimeSpan.FromMinutes(2);
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    IsRestartSuccess = true;
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                if (bShowError)
                    MessageBox.Show(e.Message, SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
