using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.VisualStudio.Editor;
using Xunit;

namespace GrapeCity.Tests
{
    /// <summary>
    /// The package Visual Studio loads opens a report in the designer pane
    /// (ArVsPackage20.InitializeAsync -> RegisterEditorFactory(new EditorFactory(this)) ->
    /// EditorFactory.CreateEditorInstance -> TextProvider/XmlReportProvider -> new EditorPane(file,
    /// package) -> EditorPane.Initialize). The package itself needs Visual Studio (its static
    /// constructor subscribes to VS's colour theme) and CreateEditorInstance asks VS's ThreadHelper
    /// (WPF) for the UI thread, so the path is run from the pane.
    /// </summary>
    public class VsPackageTests
    {
        /// <summary>The package service as Visual Studio's package answers the designer while the pane is made: the DPI-scoped action is run, the rest answers nothing.</summary>
        private sealed class PackageService : RealProxy
        {
            public PackageService() : base(typeof(IPackageService)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == nameof(IPackageService.RunInSystemAwareDpiScope))
                    ((Action)call.Args[0])();
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                return new ReturnMessage(type != typeof(void) && type.IsValueType ? Activator.CreateInstance(type) : null, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void EditorPaneForAReportIsRefusedForAPackageWithoutTheProductKey()
        {
            // Behind the designer's licence as SecdesTests' DesignerForm: design-time context, the
            // licence dialog closed by a timer. The pane's designer constructor then admits only a
            // package whose assembly carries the product's public key token, which no assembly of
            // this build carries: the pane refuses, and the factory gives Visual Studio no view.
            var closer = new Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "LicenseDialog").ToList())
                    dialog.Close();
            };
            closer.Start();
            var saved = LicenseManager.CurrentContext;
            LicenseManager.CurrentContext = new DesigntimeLicenseContext();
            try
            {
                var package = (IPackageService)new PackageService().GetTransparentProxy();
                var ctor = typeof(EditorPane).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single();
                var error = Assert.Throws<TargetInvocationException>(() => ctor.Invoke(new object[] { "Invoice.rdlx", package }));
                var refused = Assert.IsType<LicenseException>(error.InnerException);
                Assert.Equal(typeof(EditorPane), refused.LicensedType);
            }
            finally
            {
                LicenseManager.CurrentContext = saved;
                closer.Stop();
            }
        }

        [Fact]
        public void EditorFactoryRejectsARequestThatNeitherOpensAFileNorIsSilent()
        {
            using (var factory = new EditorFactory(null))
            {
                int hr = factory.CreateEditorInstance(0, "Invoice.rdlx", null, null, 0, IntPtr.Zero,
                    out var view, out var data, out var caption, out _, out _);
                Assert.Equal(unchecked((int)0x80070057), hr); // E_INVALIDARG
                Assert.Equal(IntPtr.Zero, view);
                Assert.Equal(IntPtr.Zero, data);
                Assert.Null(caption);
            }
        }
    }
}
