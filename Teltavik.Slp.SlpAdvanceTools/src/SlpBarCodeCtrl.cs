/*
 * Turns one SlpBarcodeUnit record into settings on a BarCodeControl, and re-raises the control's
 * mouse, key and double-click events with itself as sender. UpdateBarcode is the entry point. It
 * maps the record's barcode kind, unit and rotation codes to library enums through the Get helpers
 * and fills in a fixed sample value trimmed to the kind's length. It then calls SetBarcodeRegion,
 * which reads the Type and Rotate already assigned to size and place the bars. Any exception in
 * that sequence is logged through theApp.m_EventLog rather than thrown, so the control can be left
 * partly updated.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using AdvanceSoftware.VBBarCode;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpAdvanceTools
{
    public  class SlpBarCodeCtrl : BarCodeControl
    {	
        /// <summary>
        /// Component container that Dispose releases when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region 事件
        /// <summary>
        /// These public lower-case events re-raise the base control's own events, and their
        /// handlers receive this control as sender rather than the sender of the original event.
        /// </summary>
        public delegate void MouseDownEventHandler(object sender, MouseEventArgs e);
        public event MouseDownEventHandler mouseDown;

        public delegate void MouseMoveEventHandler(object sender, MouseEventArgs e);
        public event MouseDownEventHandler mouseMove;

        public delegate void MouseUpEventHandler(object sender, MouseEventArgs e);
        public event MouseDownEventHandler mouseUp;

        public delegate void DoubleClickEventHandler(object sender, EventArgs e);
        public event DoubleClickEventHandler doubleClick;

        public delegate void KeyDownEventHandler(object sender, KeyEventArgs e);
        public event KeyDownEventHandler keyDown;

        public delegate void KeyUpEventHandler(object sender, KeyEventArgs e);
        public event KeyUpEventHandler keyUp;      
        #endregion

        /// <summary>
        /// Construction runs InitializeComponent, so a new instance already carries the default
        /// sample value and has its forwarding handlers attached.
        /// </summary>
        public SlpBarCodeCtrl()		
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            // Managed cleanup runs only when called from Dispose(), while base.Dispose is called
            // either way, as the dispose pattern requires.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// 初始化缺省属性,包括事件响应。
        /// </summary>
        private void InitializeComponent()
        {
            Name = "SlpBarCodeCtrl";
            Value = "1234567890123";

            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SlpBarCodeCtrl_MouseUp);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SlpBarCodeCtrl_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SlpBarCodeCtrl_KeyDown);
            this.DoubleClick += new System.EventHandler(this.SlpBarCodeCtrl_DoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(SlpBarCodeCtrl_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SlpBarCodeCtrl_MouseDown);
        }

        #region 事件响应函数
        private void SlpBarCodeCtrl_KeyDown(object sender,System.Windows.Forms.KeyEventArgs e)
        {
            // Checking for null first avoids a NullReferenceException when nothing has subscribed,
            // and each forwarder below repeats the same check.
            if (this.keyDown != null)
            { keyDown(this, e); }
        }

        private void SlpBarCodeCtrl_KeyUp(object sender,System.Windows.Forms.KeyEventArgs e)
        {
            if (this.keyUp != null)
            { keyUp(this, e); }
        }

        private void SlpBarCodeCtrl_DoubleClick(object sender,System.EventArgs e)
        {
            if (this.doubleClick != null)
            { this.doubleClick(this, e); }
        }

        private void SlpBarCodeCtrl_MouseUp(object sender,System.Windows.Forms.MouseEventArgs e)
        {
            if (this.mouseUp != null)
            { this.mouseUp(this, e); }
        }

        private void SlpBarCodeCtrl_MouseDown(object sender,System.Windows.Forms.MouseEventArgs e)
        {
            if (this.mouseDown != null)
            { this.mouseDown(this, e); }
        }

        private void SlpBarCodeCtrl_MouseMove(object sender,System.Windows.Forms.MouseEventArgs e)
        {
            if (this.mouseMove != null)
            { this.mouseMove(this, e); }
        }
        #endregion

        #region 条码类操作
        /// <summary>
        /// 更新单一条码
        /// </summary>
        public void UpdateBarcode(SlpBarcodeUnit barcodeUnit)
        {
            //条码校验集
            BarCode myBarCode = new BarCode();
            // Any exception from here on is caught and logged, so properties after the failing
            // step keep their previous values, and the finally block disposes myBarCode in every
            // path.
            try
            {
                //设置条码类型
                Type = GetBarCodeType(barcodeUnit);

                //条码类型
                myBarCode.Type = Type;

                //单位
                Unit = GetBarCodeUnit(barcodeUnit.m_nBarCodeUnit);

                // DataMatrix gets its own DPI value on both axes, and every other type uses 96.
                if (Type == BarCodeType.DataMatrix)
                {
                    DpiX = 89.90000152587891;
                    DpiY = 89.90000152587891;
                }
                else
                {
                    DpiX = 96;
                    DpiY = 96;
                }

                //加入校验码
                CheckCharMode = true;
                //set char lenght is 20
                Value = "12345678901234567890";

                // The 20-character sample is cut to fit the type: UPC-E keeps 8 characters,
                // EAN/JAN13 keeps 13, and other types keep m_nCode128Digi characters when that
                // count is from 1 to 19. For example, m_nCode128Digi = 10 on an RSS code gives
                // "1234567890". A count of 0 or less, or of 20 or more, falls through to the
                // 13-character sample instead.
                if (Type == BarCodeType.Code_UPC_E)//E码为8位
                {
                    Value = Value.Substring(0,8);
                }
                else if (Type == BarCodeType.Code_EAN_JAN13)
                {
                    Value = Value.Substring(0,13);
                }
                else if(Value.Length > barcodeUnit.m_nCode128Digi && barcodeUnit.m_nCode128Digi > 0)
                {
                    Value = Value.Substring(0,barcodeUnit.m_nCode128Digi);
                }
                else
                {
                    //防止由access数据表读取出来的为空时出现问题
                    Value = "1234567890123";
                }

                 
                //条码样式，正常或旋转
                Rotate = GetBarCodeRotate(barcodeUnit.m_nRotate);
  

                //设置条码单位
                switch (Unit)
                {
                    // Element follows the unit chosen above: Pixel gives 2, Size gives 0.191, and
                    // Twip and Pica take the default of 2. The 0.191f literal is a float, so after
                    // the cast Element holds the nearest float value rather than exactly 0.191.
                    case AdvanceSoftware.VBBarCode.Unit.Pixel:
                        Element = (double)2;
                        break;
                    case AdvanceSoftware.VBBarCode.Unit.Size:
                        Element = (double)0.191f;//1mm=0.19087968
                        break;
                    default:
                        Element = (double)2;
                        break;
                }
                //条码线或模块大小
                Zoom = 100;

                // ShowMessage is taken straight from the record's m_bIsPrintOCR flag.
                ShowMessage = barcodeUnit.m_bIsPrintOCR;    

                //是否显示为平头
                FlatHeight = false;

                // SetBarcodeRegion has to run after Type and Rotate are assigned above, because it
                // picks its margins and swaps width and height from those two properties; calling
                // it earlier would size the bars for the previous type or rotation.
                SetBarcodeRegion(barcodeUnit);

                //空白宽度;设置为0是为了和mark冲突;
                Quiet = 0;

                //条码与字距离设置为0时，才表现为压字
                CharGap = 0;

                //条码比例
                BarRatio = 2;

                //设置字符颜色
                BarColor = Color.Black;

                //设置空隙颜色
                this.BackColor = Color.White;

                //设置OCR字符宽度
                CharSize = 15;

                //序号所在段中条码中不可见
                Visible = true;
                // GetBarCodeType maps ESL_SigBar records to a QR code, and this step hides them,
                // so they are still sized and placed while the control is not visible.
                if (barcodeUnit.m_BarcodeType == SlpBarcodeUnit.BarcodeType.ESL_SigBar)
                {
                    Visible = false;   //条码不显示
                }

                //获取代表码值的字符
                myBarCode.Value = Value;    
                // myBarCode has been given the same type and value. The control's own ErrorNo is
                // then read, and any error text is shown in a modal message box instead of being
                // thrown.
                if (ErrorNo != ErrorNo.NoError) 
                {
                    MessageBox.Show(ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to the application's event log and not rethrown, so
                // callers get no signal that the update failed.
                theApp.m_EventLog.LogException(ex);
            }
            finally
            {
                myBarCode.Dispose();
            }
            return;
        }

        
            /// <summary>
            /// 得到开始的点的坐标
            /// </summary>
            /// <param name="nPointX1">左边的点</param>
            /// <param name="nPointX2">右边的点</param>
            /// <returns></returns>
            private float GetStartPointX(float nPointX1, float nPointX2)
            {
                // Returns half the difference of the two values. For 100 and 40 that is 30, and
                // the result is negative when the first value is smaller.
                return ((nPointX1 - nPointX2) / 2);
            }

        //设置条码的整体区域
        private void SetBarcodeRegion(SlpBarcodeUnit barcodeUnit)
        {
            //数据矩阵条码
            if (Type == BarCodeType.DataMatrix)
            {
                //旋转270度
                if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_270)//设置旋转方向
                {
                    // Each type block below sets BarHeight, BarWidth and Location by subtracting
                    // fixed margins scaled by the record's zoom factors. Type holds one value, so
                    // at most one block applies, and a type with no block, such as the BarCode128
                    // default, keeps its previous size and position. For DataMatrix at 90 or 270
                    // degrees the record's width feeds BarHeight and its height feeds BarWidth.
                    // Example: m_fBarWidth 150, m_fBarHeight 200 and zooms of 1 give BarHeight
                    // 100, BarWidth 185 and Location (2, 40).
                    BarHeight = barcodeUnit.m_fBarWidth - 50 * barcodeUnit.m_nZoomX;
                    BarWidth = barcodeUnit.m_fBarHeight - 15 * barcodeUnit.m_nZoomY;
                    Location = new Point((int)(2 * barcodeUnit.m_nZoomX), (int)(40 * barcodeUnit.m_nZoomY));
                }
                else if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_90) //设置旋转方向
                {
                    BarHeight = barcodeUnit.m_fBarWidth - 50 * barcodeUnit.m_nZoomX;
                    BarWidth = barcodeUnit.m_fBarHeight - 15 * barcodeUnit.m_nZoomY;
                    Location = new Point((int)(2 * barcodeUnit.m_nZoomX), (int)(40 * barcodeUnit.m_nZoomY));
                }
                else if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_180)//设置旋转方向
                {
                    BarHeight = barcodeUnit.m_fBarHeight - 50 * barcodeUnit.m_nZoomY;
                    BarWidth = barcodeUnit.m_fBarWidth - 15 * barcodeUnit.m_nZoomX;
                    Location = new Point((int)(40 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else
                {
                    // Unrotated or at 180 degrees, height and width come from the matching record
                    // fields, so 200 by 150 at zoom 1 gives BarHeight 150, BarWidth 135 and
                    // Location (40, 5).
                    BarHeight = barcodeUnit.m_fBarHeight - 50 * barcodeUnit.m_nZoomY;
                    BarWidth = barcodeUnit.m_fBarWidth - 15 * barcodeUnit.m_nZoomX;
                    Location = new Point((int)(40 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
            }
            
            //EAN13／JAN13 和 UPCE
            if (Type == BarCodeType.Code_EAN_JAN13 || Type == BarCodeType.Code_UPC_E)
            {
                // EAN/JAN13 and UPC-E share one set of margins. Sideways, 35 comes off the record
                // width for BarHeight and 10 off its height for BarWidth. Upright or at 180
                // degrees, 40 comes off the height and 5 off the width.
                if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_270)
                {
                    BarHeight = barcodeUnit.m_fBarWidth - 35 * barcodeUnit.m_nZoomX;
                    BarWidth = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    Location = new Point((int)(10 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_90)
                {
                    BarHeight = barcodeUnit.m_fBarWidth - 35 * barcodeUnit.m_nZoomX;
                    BarWidth = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    Location = new Point((int)(10 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_180)
                {
                    BarHeight = barcodeUnit.m_fBarHeight - 40 * barcodeUnit.m_nZoomY;
                    BarWidth = barcodeUnit.m_fBarWidth - 5 * barcodeUnit.m_nZoomX;
                    Location = new Point((int)(5 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else
                {
                    BarHeight = barcodeUnit.m_fBarHeight - 40 * barcodeUnit.m_nZoomY;
                    BarWidth = barcodeUnit.m_fBarWidth - 5 * barcodeUnit.m_nZoomX;
                    Location = new Point((int)(5 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }   
            }
            
            //RSS
            if (Type == BarCodeType.Code_RSS)
            {
                // RSS takes a 10-unit margin on both axes, except upright, where BarWidth depends
                // on the digit count.
                if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_270)
                {
                    this.BarHeight = barcodeUnit.m_fBarWidth - 10 * barcodeUnit.m_nZoomX;
                    this.BarWidth = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    this.Location = new Point((int)(10 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_90)
                {
                    this.BarHeight = barcodeUnit.m_fBarWidth - 10 * barcodeUnit.m_nZoomX;
                    this.BarWidth = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    this.Location = new Point((int)(10 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_180)
                {
                    this.BarHeight = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    this.BarWidth = barcodeUnit.m_fBarWidth - 10 * barcodeUnit.m_nZoomX;
                    this.Location = new Point((int)(5 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else
                {
                    this.BarHeight = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    // The digit tests run in order, so 20 or more is caught before the 12-or-more
                    // test. Only exactly 10 and exactly 8 have their own margins; 9, 11 and 1 to 7
                    // take 40, and 0 or less takes 10. Example: 12 digits, m_fBarWidth 300 and
                    // zoom 2 give 300 - 30 * 2 = 240.
                    if (barcodeUnit.m_nCode128Digi >= 20)
                    {
                        this.BarWidth = barcodeUnit.m_fBarWidth - 20 * barcodeUnit.m_nZoomX;
                    }
                    else if (barcodeUnit.m_nCode128Digi >= 12)
                    {
                        this.BarWidth = barcodeUnit.m_fBarWidth - 30 * barcodeUnit.m_nZoomX;
                    }
                    else if (barcodeUnit.m_nCode128Digi == 10)
                    {
                        this.BarWidth = barcodeUnit.m_fBarWidth - 50 * barcodeUnit.m_nZoomX;
                    }
                    else if (barcodeUnit.m_nCode128Digi == 8)
                    {
                        this.BarWidth = barcodeUnit.m_fBarWidth - 55 * barcodeUnit.m_nZoomX;
                    }
                    else if (barcodeUnit.m_nCode128Digi > 0)
                    {
                        this.BarWidth = barcodeUnit.m_fBarWidth - 40 * barcodeUnit.m_nZoomX;
                    }
                    else
                    {
                        this.BarWidth = barcodeUnit.m_fBarWidth - 10 * barcodeUnit.m_nZoomX;
                    }
                    this.Location = new Point((int)(5 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }   
            }

            //PDF417
            if (Type == BarCodeType.Code_PDF417)
            {
                // PDF417 takes a 10-unit margin on both axes and sits at (5, 5) times zoom. At 90
                // and 270 degrees the record's width and height feed the other dimension.
                if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_270)
                {
                    BarHeight = barcodeUnit.m_fBarWidth - 10 * barcodeUnit.m_nZoomX;
                    BarWidth = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    Location = new Point((int)(5 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_90)
                {
                    BarHeight = barcodeUnit.m_fBarWidth - 10 * barcodeUnit.m_nZoomX;
                    BarWidth = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    Location = new Point((int)(5 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else if (Rotate == AdvanceSoftware.VBBarCode.Rotate.Rotate_180)
                {
                    BarHeight = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    BarWidth = barcodeUnit.m_fBarWidth - 10 * barcodeUnit.m_nZoomX;
                    Location = new Point((int)(5 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
                else
                {
                    BarHeight = barcodeUnit.m_fBarHeight - 10 * barcodeUnit.m_nZoomY;
                    BarWidth = barcodeUnit.m_fBarWidth - 10 * barcodeUnit.m_nZoomX;
                    Location = new Point((int)(5 * barcodeUnit.m_nZoomX), (int)(5 * barcodeUnit.m_nZoomY));
                }
            }
            
            //QRCODE
            if (Type == BarCodeType.BarCodeQR)
            {
                // The QR model follows the record: Automatic maps to Automatic, and every other
                // setting maps to Manual. Rotation does not change the QR layout, which uses a
                // 16-unit margin on each axis and places the code at (4, 4) times zoom.
                if (barcodeUnit.m_nQRCodeModel == SlpBarcodeUnit.QRCodeModel.Automatic)
                {
                    QRModel = AdvanceSoftware.VBBarCode.QRModel.Automatic;
                }
                else
                {
                    QRModel = AdvanceSoftware.VBBarCode.QRModel.Manual;
                }
                
                BarHeight = barcodeUnit.m_fBarHeight - 16 * barcodeUnit.m_nZoomY;
                BarWidth = barcodeUnit.m_fBarWidth - 16 * barcodeUnit.m_nZoomX;
                Location = new Point((int)(4 * barcodeUnit.m_nZoomX), (int)(4 * barcodeUnit.m_nZoomY));
            }
        }
        
        /// <summary>
        /// 得到条码的旋转方向
        /// </summary>
        /// <param name="nRotate"></param>
        /// <returns></returns>
        private Rotate GetBarCodeRotate(int nRotate)
        {

            // Rotation codes 0 to 3 map to 0, 90, 180 and 270 degrees, and any other value,
            // negatives included, falls back to no rotation.
            switch(nRotate)
            {
                case 0:
                    return AdvanceSoftware.VBBarCode.Rotate.Rotate_0;
                case 1:
                    return AdvanceSoftware.VBBarCode.Rotate.Rotate_90;
                case 2:
                    return AdvanceSoftware.VBBarCode.Rotate.Rotate_180;
                case 3:
                    return AdvanceSoftware.VBBarCode.Rotate.Rotate_270;
                default:
                    return AdvanceSoftware.VBBarCode.Rotate.Rotate_0;
            }
        }
       

        /// <summary>
        /// 得到条码的单位
        /// </summary>
        /// <param name="nBarCodeUnit"></param>
        /// <returns></returns>
        private AdvanceSoftware.VBBarCode.Unit GetBarCodeUnit(int nBarCodeUnit)
        {
            // Unit codes 0 to 3 map to Pixel, Size, Twip and Pica, and any other code falls back
            // to Pixel, the same as code 0.
            switch(nBarCodeUnit)
            {
                case 0:
                    return AdvanceSoftware.VBBarCode.Unit.Pixel;
                case 1:
                    return AdvanceSoftware.VBBarCode.Unit.Size;
                case 2:
                    return AdvanceSoftware.VBBarCode.Unit.Twip;
                case 3:
                    return AdvanceSoftware.VBBarCode.Unit.Pica;
                default:
                    return AdvanceSoftware.VBBarCode.Unit.Pixel;
            }
        }

        /// <summary>
        /// 得到条码类型
        /// </summary>
        /// <param name="barcordUnit"></param>
        /// <returns></returns>
        private BarCodeType GetBarCodeType(SlpBarcodeUnit barcordUnit)
        {
            // BarCode128 is the result for any kind not listed below, and also for CodeAustralia
            // and Bleeding, which break without changing it.
            BarCodeType barCodeType = BarCodeType.BarCode128;
            switch(barcordUnit.m_BarcodeType)
            {
                // Every listed one-dimensional kind, including 39, UPC-A and ITF, becomes either
                // UPC-E or EAN/JAN13, decided only by the digit count: 8 gives UPC-E, and anything
                // else gives EAN/JAN13.
                case SlpBarcodeUnit.BarcodeType.UserDefine:
                case SlpBarcodeUnit.BarcodeType.One_D_39:
                case SlpBarcodeUnit.BarcodeType.One_D_EAN13:
                case SlpBarcodeUnit.BarcodeType.One_D_UPC_A:
                case SlpBarcodeUnit.BarcodeType.One_D_UPC_E:
                case SlpBarcodeUnit.BarcodeType.One_D_ITF:
                    //UPC_E码是8位，不是13位，与其他的条码不一样。
                    if (barcordUnit.m_nCode128Digi == 8)
                    {
                        barCodeType = BarCodeType.Code_UPC_E;
                    }
                    else
                    {
                        barCodeType = BarCodeType.Code_EAN_JAN13;
                    }
                    break;
                case SlpBarcodeUnit.BarcodeType.PDF417:
                case SlpBarcodeUnit.BarcodeType.Two_D_PDF:
                    barCodeType = BarCodeType.Code_PDF417;
                    break;
                case SlpBarcodeUnit.BarcodeType.DataMatrix:
                    barCodeType = BarCodeType.DataMatrix;
                    break;
                case SlpBarcodeUnit.BarcodeType.RSS:
                case SlpBarcodeUnit.BarcodeType.Two_D_RSS:
                case SlpBarcodeUnit.BarcodeType.Two_D_VATY:
                    barCodeType = BarCodeType.Code_RSS;
                    break;
                case SlpBarcodeUnit.BarcodeType.QRCode:
                    barCodeType = BarCodeType.BarCodeQR;
                    break;
                // ESL_SigBar gets the QR settings here, and UpdateBarcode then hides the control.
                case SlpBarcodeUnit.BarcodeType.ESL_SigBar:
                    barCodeType = BarCodeType.BarCodeQR;
                    break;
                case SlpBarcodeUnit.BarcodeType.CodeAustralia:
                case SlpBarcodeUnit.BarcodeType.Bleeding:
                    break;
                default :
                    break;
            }

            return barCodeType;
        }
        #endregion
    }
}
