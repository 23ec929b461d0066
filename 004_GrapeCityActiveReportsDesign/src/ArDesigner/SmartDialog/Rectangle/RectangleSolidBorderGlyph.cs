/*
 * Draws a rectangle's outline in black, following roundings from a RectangleRoundingsController:
 * each RoundingChanged notification hands the new roundings to the base glyph, and Paint strokes
 * the border path the base builds.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
    internal sealed class RectangleSolidBorderGlyph : BorderGlyph
    {
        public RectangleSolidBorderGlyph(SmartPanelBehaviorService behaviorService,
                                  RectangleRoundingsController roundingsController)
         : base(behaviorService, roundingsController)
        {
            // Subscribing in the constructor means every rounding change raised after construction
            // reaches SetRoundings.
            roundingsController.RoundingChanged += RoundingChanged;
        }

        private void RoundingChanged(RoundingChangedEventArgs args)
        {
            // A null argument is ignored, so the roundings set earlier stay in place.
            if (args != null)
            {
                SetRoundings(args.RectangleRoundings);
            }
        }

        public override void Paint(PaintEventArgs pe)
        {
            GraphicsPath shape = CreateBorderPath();
            using (Pen pen = new Pen(Color.Black))
            {
                pe.Graphics.DrawPath(pen, shape);
            }
        }
    }
}
