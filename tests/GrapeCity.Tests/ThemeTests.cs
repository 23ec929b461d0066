using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using Xunit;
using GdiPrinterSettings = System.Drawing.Printing.PrinterSettings;
using GdiPrintRange = System.Drawing.Printing.PrintRange;

namespace GrapeCity.Tests
{
    // The shared WinForms layer of the viewer and the designer: a themed control takes the theme's
    // colours through the designer's theme manager, and the print settings round-trip to
    // System.Drawing.Printing. Run under Xvfb.
    public class ThemeTests
    {
        private static readonly Assembly Lib = typeof(ColorableElement).Assembly;

        // A form's themed part as the viewer's and designer's controls expose theirs: the elements of
        // its WinForms controls through ControlExtensions.
        private sealed class ThemedPanel : IColorableControl
        {
            private readonly Control[] _controls;
            public ThemedPanel(params Control[] controls) { _controls = controls; }
            public IEnumerable<ColorableElement> GetElements() => _controls.SelectMany(c => c.GetComponentElements()).ToList();
            public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();
            public Action<IColorableControl> ReApplyColors { get; set; }
        }

        private static IThemeManager ThemeManager() =>
            (IThemeManager)Lib.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ControlThemeManager", true)
                .GetProperty("Instance", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        private static Color ThemeColor(ControlType control, ElementType element) =>
            ((Color?)Lib.GetType("GrapeCity.ActiveReports.Design.Win.Internal.ThemeColorResolver", true)
                .GetMethod("GetColor", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { control, element })).Value;

        [Fact]
        public void ThemedControlTakesThemeColoursAndFollowsItsState()
        {
            using (var form = new Form())
            {
                var panel = new Panel();
                var box = new ColorableTextBox { Text = "x" };
                panel.Controls.Add(box);
                form.Controls.Add(panel);
                form.Show();
                var themed = new ThemedPanel(panel, box);

                ThemeManager().AddControl(themed);

                Assert.Equal(ThemeColor(ControlType.Panel, ElementType.Background).ToArgb(), panel.BackColor.ToArgb());
                Assert.Equal(ThemeColor(ControlType.TextBox, ElementType.Background).ToArgb(), box.BackColor.ToArgb());
                Assert.Equal(ThemeColor(ControlType.TextBox, ElementType.Text).ToArgb(), box.ForeColor.ToArgb());
                Assert.Equal(ThemeColor(ControlType.TextBox, ElementType.Border).ToArgb(), box.BorderColor.ToArgb());
                Assert.True(box.UseCustomRenderer);

                // Disabling the box moves its elements to the disabled kind and the manager
                // re-applies their colours.
                box.Enabled = false;
                Assert.Equal(ThemeColor(ControlType.TextBoxDisabled, ElementType.Border).ToArgb(), box.BorderColor.ToArgb());
                Assert.NotEqual(ThemeColor(ControlType.TextBox, ElementType.Border).ToArgb(), box.BorderColor.ToArgb());
            }
        }

        [Fact]
        public void PrinterSettingsRoundTripToGdi()
        {
            var gdi = new GdiPrinterSettings { Copies = 3, Collate = true, MinimumPage = 1, MaximumPage = 9, FromPage = 2, ToPage = 5, PrintRange = GdiPrintRange.SomePages };

            IPrinterSettings ours = gdi.FromGdi();
            Assert.Equal(PrintRange.SomePages, ours.PrintRange);
            Assert.Equal(3, ours.Copies);
            Assert.Equal(2, ours.FromPage);
            Assert.Equal(5, ours.ToPage);
            Assert.True(ours.Collate);

            ours.PrintRange = PrintRange.AllPages;
            ours.Copies = 2;
            Assert.Equal(GdiPrintRange.AllPages, gdi.PrintRange);
            Assert.Equal(2, gdi.Copies);

            Assert.Null(((GdiPrinterSettings)null).FromGdi());
            // Settings of a valid printer convert back with their values; those of no valid printer
            // (none is installed here) to the GDI defaults.
            Assert.Equal(ours.IsValid ? 2 : new GdiPrinterSettings().Copies, ours.ToGdi().Copies);
        }
    }
}
