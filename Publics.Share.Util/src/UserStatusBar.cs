/*
 * A WinForms StatusBar that shows two panels: a stretching one for a user ID and a content-sized
 * one for a timestamp. A timer rewrites the timestamp panel every Interval milliseconds, but only
 * between the caller's StartTimer and StopTimer calls. The two color properties store their value,
 * push both colors into both panels through UpdateColor, and refresh the parent. The DrawItem
 * handler paints a panel's text in bold using the stored font color, or the control's ForeColor
 * when none was set.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;

namespace Publics.Share.Util
{
    public class UserStatusBar : StatusBar
    {
        /// <summary>
        /// Spring autosize makes this panel take all width left over after the time panel.
        /// </summary>
        private ColorPanel UserIdPanel;

        private ColorPanel CurrentTimePanel;

        private System.Windows.Forms.Timer UpdateTimer;

        public UserStatusBar()
        {
            // ユーザＩＤと現在日時の２つのパネル、時刻を更新するタイマー
            UserIdPanel = new ColorPanel(this) { AutoSize = StatusBarPanelAutoSize.Spring };
            // Contents autosize keeps the time panel just as wide as its current text.
            CurrentTimePanel = new ColorPanel(this) { AutoSize = StatusBarPanelAutoSize.Contents };
            // Order matters: the user ID panel sits on the left and the time panel on the right.
            base.Panels.AddRange(new StatusBarPanel[] { UserIdPanel, CurrentTimePanel });
            // Without this, a StatusBar shows only its own Text and ignores the panels.
            ShowPanels = true;
            // The timer is created stopped; nothing updates the time until StartTimer is called.
            // The 3000 ms here matches the DefaultValue on Interval.
            UpdateTimer = new System.Windows.Forms.Timer { Interval = 3000 };
            UpdateTimer.Tick += OnTick;
            // UserStatusBar_Invalidated stays unwired: under Mono a panel's new text invalidates the
            // bar again, so the handler would call itself without end.
            DrawItem += UserStatusBar_DrawItem;
            // This turns off the sizing grip through the shadowing SizingGrip property, which
            // forwards to the base.
            InitializeComponent();
        }

        //**********************************************************
        //      StatusBarControlのプロパティ＆メソッドを非表示・無効にする
        //**********************************************************
        [System.ComponentModel.Browsable(false)]
        public new bool SizingGrip
        {
            get
            {
                return base.SizingGrip;
            }
            set
            {
                base.SizingGrip = value;
            }
        }
        /// <summary>
        /// Like SizingGrip, ShowPanels and Panels are hidden from the designer's property grid
        /// only. They still forward to the base StatusBar, so code can read and change them.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new bool ShowPanels
        {
            get
            {
                return base.ShowPanels;
            }
            set
            {
                base.ShowPanels = value;
            }
        }
        [System.ComponentModel.Browsable(false)]
        public new StatusBarPanelCollection Panels
        {
            get
            {
                return base.Panels;
            }
        }
        /// <summary>
        /// DefaultValue only guides designer serialization and reset; it does not put this text
        /// into the panel.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue("ユーザＩＤ")]
        [System.ComponentModel.Description("ユーザＩＤを設定します")]
        public string UserId
        {
            get
            {
                return UserIdPanel.Text;
            }
            set
            {
                UserIdPanel.Text = value;
            }
        }
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue("現在日時")]
        [System.ComponentModel.Description("現在日時を設定します")]
        public string CurrentTime
        {
            get
            {
                return CurrentTimePanel.Text;
            }
            set
            {
                CurrentTimePanel.Text = value;
            }
        }
        /// <summary>
        /// The value goes straight to the timer. System.Windows.Forms.Timer rejects values below 1
        /// with an ArgumentOutOfRangeException.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(3000)]
        [System.ComponentModel.Description("現在日時の更新間隔をミリ秒単位で設定します")]
        public int Interval
        {
            get
            {
                return UpdateTimer.Interval;
            }
            set
            {
                UpdateTimer.Interval = value;
            }
        }

        /// <summary>
        /// This starts as Color.Empty. The DrawItem handler checks for that case only for the font
        /// color.
        /// </summary>
        private System.Drawing.Color _BackGroundColor;
        
        [System.ComponentModel.Browsable(true)]
        public System.Drawing.Color BackGroundColor
        {
            get
            {
                return _BackGroundColor;
            }
            set
            {
                _BackGroundColor = value;
                UpdateColor();
                // When the bar is not yet on a form, only the panels are updated.
                if (this.Parent != null)
                {
                    this.Parent.Refresh();
                }
            }
        }

        private System.Drawing.Color _FontColor;

        [System.ComponentModel.Browsable(true)]
        public System.Drawing.Color FontColor
        {
            get
            {
                return _FontColor;
            }
            set
            {
                _FontColor = value;
                UpdateColor();
                if (this.Parent != null)
                {
                    this.Parent.Refresh();
                }
            }
        }

        /// <summary>
        /// Both colors are copied into both panels on every call, so setting one color also
        /// reapplies the other.
        /// </summary>
        private void UpdateColor()
        {
            CurrentTimePanel.ForeColor = _FontColor;
            UserIdPanel.ForeColor = _FontColor;

            CurrentTimePanel.BackColor = _BackGroundColor;
            UserIdPanel.BackColor = _BackGroundColor;
        }

        //**********************************************************
        //      メソッド
        //**********************************************************
        public void StartTimer()
        {
            UpdateTimer.Start();
        }

        public void StopTimer()
        {
            UpdateTimer.Stop();
        }

        private void OnTick(object Sender, System.EventArgs Args)
        {
            // The format is a four-digit year, a 24-hour clock, and a trailing space. It goes
            // through CurrentTime, so the right panel's text changes.
            CurrentTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ");
        }

        private void InitializeComponent()
        {
            this.SizingGrip = false;
        }

        private void UserStatusBar_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
        {
            System.Drawing.Brush objBrush = null;
            System.Drawing.Brush objBrush2 = null;
            System.Drawing.Font fontBold = new System.Drawing.Font("ＭＳ ゴシック",9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
            System.Drawing.Font fontNormal = new System.Drawing.Font("ＭＳ ゴシック",9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(128));
            System.Drawing.Font fontEach = fontBold;
            System.Drawing.StringFormat StringFormat;
            // If FontColor was never set, the text falls back to the control's own ForeColor.
            System.Drawing.Color sForeColor = _FontColor.IsEmpty ? this.ForeColor : _FontColor;
            System.Drawing.Color sBackColor = _BackGroundColor;
            try
            {
                //左寄せ、行の中央にして、１行で表示させるための書式設定
                StringFormat = new System.Drawing.StringFormat();
                StringFormat.Alignment = System.Drawing.StringAlignment.Near;
                StringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                StringFormat.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;

                objBrush = new System.Drawing.SolidBrush(sForeColor);
                objBrush2 = new System.Drawing.SolidBrush(sBackColor);
                // The text is drawn inside the panel's bounds: left-aligned, vertically centred,
                // and on one line.
                sbdevent.Graphics.DrawString(sbdevent.Panel.Text, fontEach, objBrush
                                            , new System.Drawing.RectangleF(sbdevent.Bounds.X, sbdevent.Bounds.Y, sbdevent.Bounds.Width, sbdevent.Bounds.Height)
                                            , StringFormat);
            }
            catch (Exception ex)
            {
                // Setting and then clearing the project error swallows any drawing failure, so
                // that panel is simply left unpainted.
                Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
                Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
            }
            finally
            {
                // Both brushes are disposed here even when DrawString threw.
                if (objBrush != null)
                {
                    objBrush.Dispose();
                }
                if (objBrush2 != null)
                {
                    objBrush2.Dispose();
                }
            }
        }

        private void UserStatusBar_Invalidated(object sender, InvalidateEventArgs e)
        {
            // When called, this replaces the user ID with CommInfo.UserID and restamps the time,
            // through the same setters as the public properties.
            UserIdPanel.Text = CommInfo.UserID;
            CurrentTime = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss ");
        }
    }
}
