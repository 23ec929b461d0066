/*
 * A serializable record of a layout's size, title, file name, protection password, shape id
 * counter and serial list. The constructor takes the size and title from its arguments, starts the
 * shape counter at 0, sets the strings to empty and gives the layout a new GUID string as its
 * UniqueId. UniqueId has no setter, so it stays fixed for the object's life.
 */
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.WinControls;
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
    [Serializable()]
    public class Layout
    {
        /// <summary>
        /// Static, so a single value is shared by all Layout instances, and each new Layout resets
        /// it to an empty string.
        /// </summary>
        private static String errorDesc;
        private String fileName;
        private Boolean modifyFlag;
        private int currentShapeId;
        private int layoutWidth;
        private int layoutHeight;
        private String layoutTitle;
        private ArrayList serialList;
        private String protectPassword;
        private string uniqueId;

        public String ErrorDesc
        {
            get { return errorDesc; }
        }

        public String FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public String ProtectPassword
        {
            get { return protectPassword; }
            set { protectPassword = value; }
        }

        public string UniqueId
        {
            get { return uniqueId; }
        }
            
        public int CurrentShapeId
        {
            get { return currentShapeId; }
            set { currentShapeId = value; }
        }

        public String LayoutTitle
        {
            get { return layoutTitle; }
            set { layoutTitle = value; }
        }

        public int LayoutWidth
        {
            get { return layoutWidth; }
            set { layoutWidth = value; }
        }

        public int LayoutHeight
        {
            get { return layoutHeight; }
            set { layoutHeight = value; }
        }

        public Boolean ModifyFlag
        {
            get { return modifyFlag; }
            set { modifyFlag = value; }
        }

        /// <summary>
        /// Get-only, but callers can still add or remove items through the list it returns.
        /// </summary>
        public ArrayList SerialList
        {
            get { return serialList; }
        }

        public Layout(int width, int height, String title)
        {
            serialList = new ArrayList();
            layoutWidth = width;
            layoutHeight = height;
            layoutTitle = title;
            currentShapeId = 0;
            uniqueId = Guid.NewGuid().ToString();
            fileName = "";
            protectPassword = "";
            errorDesc = "";
        }
    }
}
