/*
 * Draws a status bar panel itself so it can show its own font, text color and background color.
 * The constructor switches the panel to owner drawing and subscribes to the given StatusBar's
 * DrawItem event. The handler paints only when the event is for this panel, using each custom
 * setting when set and the event's default otherwise. Each property setter repaints the parent bar
 * so a change shows at once.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Publics.Share.Util
{
    public class ColorPanel : StatusBarPanel
    {
        private Font _font;
        // フォント
        private Color _foreColor;
        // 文字色
        private Color _backColor;
        // 背景色

        public Font font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
                // Refreshing the bar the panel sits in redraws the change now; before the panel is
                // added there is no parent, so the value is just kept for the first draw.
                if (Parent != null)
                {
                    Parent.Refresh();
                }
            }
        }

        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                _foreColor = value;
                if (Parent != null)
                {
                    Parent.Refresh();
                }
            }
        }

        public Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
                if (Parent != null)
                {
                    Parent.Refresh();
                }
            }
        }

        public ColorPanel(StatusBar sb) : base()
        {
            _font = null;
            _foreColor = Color.Empty;
            _backColor = Color.Empty;
            // Without OwnerDraw the StatusBar draws the text itself and never raises DrawItem for
            // this panel.
            Style = StatusBarPanelStyle.OwnerDraw;
            // Only draws raised by this StatusBar reach the handler, so the panel has to be placed
            // on the same bar it was constructed with.
            sb.DrawItem += new StatusBarDrawItemEventHandler(sb_DrawItem);
        }

        private void sb_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
        {
            // DrawItem fires for every owner-drawn panel of the bar, so events for other panels
            // are ignored here.
            if (sbdevent.Panel.Equals(this))
            {
                // 文字列描画を行うためのStringFormatを作る
                StringFormat sf = new StringFormat();
                // 左、中央、右のいずれに描画するか設定する
                if (Alignment == HorizontalAlignment.Left)
                {
                    sf.Alignment = StringAlignment.Near;
                }
                else if (Alignment == HorizontalAlignment.Center)
                {
                    sf.Alignment = StringAlignment.Center;
                }
                else if (Alignment == HorizontalAlignment.Right)
                {
                    sf.Alignment = StringAlignment.Far;
                }
                // 上下中央になるようにする
                sf.LineAlignment = StringAlignment.Center;

                Brush foreBrush;

                // Color.Empty, set in the constructor, marks that no custom color is set, and the
                // event's color is used instead.
                if (!_foreColor.IsEmpty)
                {
                    foreBrush = new SolidBrush(_foreColor);
                }
                else
                {
                    foreBrush = new SolidBrush(sbdevent.ForeColor);
                }

                Brush backBrush;

                if (!_backColor.IsEmpty)
                {
                    backBrush = new SolidBrush(_backColor);
                }
                else
                {
                    backBrush = new SolidBrush(sbdevent.BackColor);
                }
                // フォントの設定
                Font fn;

                if (_font != null)
                {
                    fn = _font;
                }
                else
                {
                    fn = sbdevent.Font;
                }

                // 背景を塗る
                sbdevent.Graphics.FillRectangle(backBrush, sbdevent.Bounds);
                // Textを描画する矩形
                RectangleF rec = new RectangleF(sbdevent.Bounds.X, sbdevent.Bounds.Y, sbdevent.Bounds.Width, sbdevent.Bounds.Height);
                // Textを描画する

                sbdevent.Graphics.DrawString(Text, fn, foreBrush, rec, sf);

                // Only the two brushes created here are disposed; the font belongs to the panel or
                // to the event and stays alive.
                foreBrush.Dispose();
                backBrush.Dispose();
            }
        }
    }
}
