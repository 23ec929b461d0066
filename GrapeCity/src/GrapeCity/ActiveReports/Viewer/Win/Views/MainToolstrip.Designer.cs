namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    partial class MainToolstrip
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            _disposed = true;

            if (!this.IsDisposed)
                base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainToolstrip));
            this.tsbToogleSidebar = new System.Windows.Forms.ToolStripButton();
            this.tsSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbPrint = new System.Windows.Forms.ToolStripButton();
            this.tsSep5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbCopy = new System.Windows.Forms.ToolStripButton();
            this.tsSep4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbZoomOut = new System.Windows.Forms.ToolStripButton();
            this.tstbCurrentZoom = new System.Windows.Forms.ToolStripControlHost(new Controls.ModernZoomComboBox());
            this.tsbZoomIn = new System.Windows.Forms.ToolStripButton();
            this.tsSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbFitWidth = new System.Windows.Forms.ToolStripButton();
            this.tsbFitPage = new System.Windows.Forms.ToolStripButton();
            this.tsSep3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbGalleyMode = new System.Windows.Forms.ToolStripButton();
            this.tsbSinglePage = new System.Windows.Forms.ToolStripButton();
            this.tsbContinuousMode = new System.Windows.Forms.ToolStripButton();
            this.tsbFind = new System.Windows.Forms.ToolStripButton();
            this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsbMultiPageMode = new Controls.MultiPageDropDownButton();
            this.cancelButton = new System.Windows.Forms.ToolStripButton();
            this.tsSep6 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbPanMode = new System.Windows.Forms.ToolStripButton();
            this.tsbCopySelect = new System.Windows.Forms.ToolStripButton();
            this.tsbSnapshot = new System.Windows.Forms.ToolStripButton();
            this.tsSep7 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbFirstPage = new System.Windows.Forms.ToolStripButton();
            this.tsbPrevPage = new System.Windows.Forms.ToolStripButton();
            this.tstbCurrent = new System.Windows.Forms.ToolStripTextBox();
            this.tsbNextPage = new System.Windows.Forms.ToolStripButton();
            this.tsbLastPage = new System.Windows.Forms.ToolStripButton();
            this.tsSep8 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbHistoryBack = new System.Windows.Forms.ToolStripButton();
            this.tsbHistoryForward = new System.Windows.Forms.ToolStripButton();
            this.tsSep9 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbBackToParent = new System.Windows.Forms.ToolStripButton();
            this.tsSep10 = new System.Windows.Forms.ToolStripSeparator();
            this.tsSep11 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAnnotations = new System.Windows.Forms.ToolStripDropDownButton();
            this.annotationsDropdown = new Controls.ToolStripAnnotationDropDown();
            this.tsSep12 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbTouchMode = new System.Windows.Forms.ToolStripButton();
            this.SuspendLayout();
            // 
            // tsbToogleSidebar
            // 
            this.tsbToogleSidebar.CheckOnClick = true;
            this.tsbToogleSidebar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbToogleSidebar.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_toc;
            resources.ApplyResources(this.tsbToogleSidebar, "tsbToogleSidebar");
            this.tsbToogleSidebar.Name = "tsbToogleSidebar";
            // 
            // tsSep1
            // 
            this.tsSep1.Name = "tsSep1";
            resources.ApplyResources(this.tsSep1, "tsSep1");
            // 
            // tsbPrint
            // 
            this.tsbPrint.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_print;
            resources.ApplyResources(this.tsbPrint, "tsbPrint");
            this.tsbPrint.Name = "tsbPrint";
            // 
            // tsSep5
            // 
            this.tsSep5.Name = "tsSep5";
            resources.ApplyResources(this.tsSep5, "tsSep5");
            // 
            // tsbCopy
            // 
            this.tsbCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCopy.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Copy;
            resources.ApplyResources(this.tsbCopy, "tsbCopy");
            this.tsbCopy.Name = "tsbCopy";
            // 
            // tsSep4
            // 
            this.tsSep4.Name = "tsSep4";
            resources.ApplyResources(this.tsSep4, "tsSep4");
            // 
            // tsbZoomOut
            // 
            this.tsbZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbZoomOut.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_zoomout;
            resources.ApplyResources(this.tsbZoomOut, "tsbZoomOut");
            this.tsbZoomOut.Name = "tsbZoomOut";
            // 
            // tstbCurrentZoom
            // 
            this.tstbCurrentZoom.Name = "tstbCurrentZoom";
            resources.ApplyResources(this.tstbCurrentZoom, "tstbCurrentZoom");
            // 
            // tsbZoomIn
            // 
            this.tsbZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbZoomIn.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_zoomin;
            resources.ApplyResources(this.tsbZoomIn, "tsbZoomIn");
            this.tsbZoomIn.Name = "tsbZoomIn";
            // 
            // tsSep2
            // 
            this.tsSep2.Name = "tsSep2";
            resources.ApplyResources(this.tsSep2, "tsSep2");
            // 
            // tsbFitWidth
            // 
            this.tsbFitWidth.CheckOnClick = true;
            this.tsbFitWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFitWidth.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_fitWidth;
            resources.ApplyResources(this.tsbFitWidth, "tsbFitWidth");
            this.tsbFitWidth.Name = "tsbFitWidth";
            // 
            // tsbFitPage
            // 
            this.tsbFitPage.CheckOnClick = true;
            this.tsbFitPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFitPage.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_fitPage;
            resources.ApplyResources(this.tsbFitPage, "tsbFitPage");
            this.tsbFitPage.Name = "tsbFitPage";
            // 
            // tsSep3
            // 
            this.tsSep3.Name = "tsSep3";
            resources.ApplyResources(this.tsSep3, "tsSep3");
            // 
            // tsbGalleyMode
            // 
            this.tsbGalleyMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGalleyMode.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_GalleyMode;
            resources.ApplyResources(this.tsbGalleyMode, "tsbGalleyMode");
            this.tsbGalleyMode.Name = "tsbGalleyMode";
            // 
            // tsbSinglePage
            // 
            this.tsbSinglePage.CheckOnClick = true;
            this.tsbSinglePage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSinglePage.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_singlepage;
            resources.ApplyResources(this.tsbSinglePage, "tsbSinglePage");
            this.tsbSinglePage.Name = "tsbSinglePage";
            // 
            // tsbContinuousMode
            // 
            this.tsbContinuousMode.CheckOnClick = true;
            this.tsbContinuousMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbContinuousMode.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Continuous;
            resources.ApplyResources(this.tsbContinuousMode, "tsbContinuousMode");
            this.tsbContinuousMode.Name = "tsbContinuousMode";
            // 
            // tsbFind
            // 
            this.tsbFind.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFind.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_search;
            resources.ApplyResources(this.tsbFind, "tsbFind");
            this.tsbFind.Name = "tsbFind";
            // 
            // tsbRefresh
            // 
            this.tsbRefresh.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Refresh;
            resources.ApplyResources(this.tsbRefresh, "tsbRefresh");
            this.tsbRefresh.Name = "tsbRefresh";
            // 
            // tsbMultiPageMode
            // 
            this.tsbMultiPageMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbMultiPageMode.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_multipage;
            resources.ApplyResources(this.tsbMultiPageMode, "tsbMultiPageMode");
            this.tsbMultiPageMode.Name = "tsbMultiPageMode";
            // 
            // cancelButton
            // 
            this.cancelButton.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.Close;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            // 
            // tsSep6
            // 
            this.tsSep6.Name = "tsSep6";
            resources.ApplyResources(this.tsSep6, "tsSep6");
            // 
            // tsbPanMode
            // 
            this.tsbPanMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPanMode.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModePan;
            resources.ApplyResources(this.tsbPanMode, "tsbPanMode");
            this.tsbPanMode.Name = "tsbPanMode";
            // 
            // tsbCopySelect
            // 
            this.tsbCopySelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCopySelect.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeCopySelect;
            resources.ApplyResources(this.tsbCopySelect, "tsbCopySelect");
            this.tsbCopySelect.Name = "tsbCopySelect";
            // 
            // tsbSnapshot
            // 
            this.tsbSnapshot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSnapshot.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_MouseModeSnapshot;
            resources.ApplyResources(this.tsbSnapshot, "tsbSnapshot");
            this.tsbSnapshot.Name = "tsbSnapshot";
            // 
            // tsSep7
            // 
            this.tsSep7.Name = "tsSep7";
            resources.ApplyResources(this.tsSep7, "tsSep7");
            // 
            // tsbFirstPage
            // 
            this.tsbFirstPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbFirstPage.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_firstpage;
            resources.ApplyResources(this.tsbFirstPage, "tsbFirstPage");
            this.tsbFirstPage.Name = "tsbFirstPage";
            // 
            // tsbPrevPage
            // 
            this.tsbPrevPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPrevPage.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_previouspage;
            resources.ApplyResources(this.tsbPrevPage, "tsbPrevPage");
            this.tsbPrevPage.Name = "tsbPrevPage";
            // 
            // tstbCurrent
            // 
            resources.ApplyResources(this.tstbCurrent, "tstbCurrent");
            this.tstbCurrent.Name = "tstbCurrent";
            // 
            // tsbNextPage
            // 
            this.tsbNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbNextPage.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_nextpage;
            resources.ApplyResources(this.tsbNextPage, "tsbNextPage");
            this.tsbNextPage.Name = "tsbNextPage";
            // 
            // tsbLastPage
            // 
            this.tsbLastPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbLastPage.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_lastpage;
            resources.ApplyResources(this.tsbLastPage, "tsbLastPage");
            this.tsbLastPage.Name = "tsbLastPage";
            // 
            // tsSep8
            // 
            this.tsSep8.Name = "tsSep8";
            resources.ApplyResources(this.tsSep8, "tsSep8");
            // 
            // tsbHistoryBack
            // 
            this.tsbHistoryBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbHistoryBack.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Backward;
            resources.ApplyResources(this.tsbHistoryBack, "tsbHistoryBack");
            this.tsbHistoryBack.Name = "tsbHistoryBack";
            // 
            // tsbHistoryForward
            // 
            this.tsbHistoryForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbHistoryForward.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_forward;
            resources.ApplyResources(this.tsbHistoryForward, "tsbHistoryForward");
            this.tsbHistoryForward.Name = "tsbHistoryForward";
            // 
            // tsSep9
            // 
            this.tsSep9.Name = "tsSep9";
            resources.ApplyResources(this.tsSep9, "tsSep9");
            // 
            // tsbBackToParent
            // 
            this.tsbBackToParent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbBackToParent.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_BackToParent;
            resources.ApplyResources(this.tsbBackToParent, "tsbBackToParent");
            this.tsbBackToParent.Name = "tsbBackToParent";
            // 
            // tsSep10
            // 
            this.tsSep10.Name = "tsSep10";
            resources.ApplyResources(this.tsSep10, "tsSep10");
            // 
            // tsSep11
            // 
            this.tsSep11.Name = "tsSep11";
            resources.ApplyResources(this.tsSep11, "tsSep11");
            // 
            // tsbAnnotations
            // 
            this.annotationsDropdown.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.annotationsDropdown.Name = "annotationsDropdown";
            resources.ApplyResources(this.annotationsDropdown, "annotationsDropdown");
            this.tsbAnnotations.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAnnotations.DropDown = this.annotationsDropdown;
            this.tsbAnnotations.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_Annotation;
            resources.ApplyResources(this.tsbAnnotations, "tsbAnnotations");
            this.tsbAnnotations.Name = "tsbAnnotations";
            // 
            // tsSep12
            // 
            this.tsSep12.Name = "tsSep12";
            resources.ApplyResources(this.tsSep12, "tsSep12");
            // 
            // tsbTouchMode
            // 
            this.tsbTouchMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTouchMode.CheckOnClick = true;
            this.tsbTouchMode.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.tsbTouchMode.Image = global::GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.CmdIcon_TouchMode;
            resources.ApplyResources(this.tsbTouchMode, "tsbTouchMode");
            this.tsbTouchMode.Name = "tsbTouchMode";
            // 
            // MainToolstrip
            // 
            this.AccessibleName = "toolStripMain";
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbToogleSidebar,
            this.tsSep1,
            this.tsbPrint,
            this.tsbGalleyMode,
            this.tsSep5,
            this.tsbCopy,
            this.tsbFind,
            this.tsSep4,
            this.tsbZoomOut,
            this.tsbZoomIn,
            this.tstbCurrentZoom,
            this.tsSep2,
            this.tsbFitWidth,
            this.tsbFitPage,
            this.tsSep3,
            this.tsbSinglePage,
            this.tsbContinuousMode,
            this.tsbMultiPageMode,
            this.tsSep7,
            this.tsbFirstPage,
            this.tsbPrevPage,
            this.tstbCurrent,
            this.tsbNextPage,
            this.tsbLastPage,
            this.tsSep8,
            this.tsbHistoryBack,
            this.tsbHistoryForward,
            this.tsSep9,
            this.tsbBackToParent,
            this.tsSep10,
            this.tsbRefresh,
            this.cancelButton,
            this.tsSep6,
            this.tsbPanMode,
            this.tsbCopySelect,
            this.tsbSnapshot,
            this.tsSep11,
            this.tsbAnnotations,
            this.tsSep12,
            this.tsbTouchMode});
            this.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripButton tsbCopy;
        private System.Windows.Forms.ToolStripSeparator tsSep1;
        private System.Windows.Forms.ToolStripButton tsbPrint;
        private System.Windows.Forms.ToolStripButton tsbZoomOut;
        private System.Windows.Forms.ToolStripControlHost tstbCurrentZoom;
        private Controls.ZoomComboBox CurrentZoomComboBox
        {
            get
            {
                return tstbCurrentZoom.Control as Controls.ZoomComboBox;
            }
        }

        private System.Windows.Forms.ToolStripButton tsbZoomIn;
        private System.Windows.Forms.ToolStripSeparator tsSep2;
        private System.Windows.Forms.ToolStripButton tsbFitWidth;
        private System.Windows.Forms.ToolStripButton tsbFitPage;
        private System.Windows.Forms.ToolStripSeparator tsSep3;
        private System.Windows.Forms.ToolStripButton tsbSinglePage;
        private System.Windows.Forms.ToolStripButton tsbContinuousMode;
        private Controls.MultiPageDropDownButton tsbMultiPageMode;
        private System.Windows.Forms.ToolStripButton tsbFind;
        private System.Windows.Forms.ToolStripButton tsbRefresh;
        private System.Windows.Forms.ToolStripButton tsbGalleyMode;
        private System.Windows.Forms.ToolStripSeparator tsSep4;
        private System.Windows.Forms.ToolStripSeparator tsSep5;
        private System.Windows.Forms.ToolStripButton tsbToogleSidebar;
        private System.Windows.Forms.ToolStripButton cancelButton;
        private System.Windows.Forms.ToolStripSeparator tsSep6;
        private System.Windows.Forms.ToolStripButton tsbPanMode;
        private System.Windows.Forms.ToolStripButton tsbCopySelect;
        private System.Windows.Forms.ToolStripButton tsbSnapshot;
        private System.Windows.Forms.ToolStripSeparator tsSep7;
        private System.Windows.Forms.ToolStripButton tsbFirstPage;
        private System.Windows.Forms.ToolStripButton tsbPrevPage;
        private System.Windows.Forms.ToolStripTextBox tstbCurrent;
        private System.Windows.Forms.ToolStripButton tsbNextPage;
        private System.Windows.Forms.ToolStripButton tsbLastPage;
        private System.Windows.Forms.ToolStripSeparator tsSep8;
        private System.Windows.Forms.ToolStripButton tsbHistoryBack;
        private System.Windows.Forms.ToolStripButton tsbHistoryForward;
        private System.Windows.Forms.ToolStripSeparator tsSep9;
        private System.Windows.Forms.ToolStripButton tsbBackToParent;
        private System.Windows.Forms.ToolStripSeparator tsSep10;
        private System.Windows.Forms.ToolStripSeparator tsSep11;
        private System.Windows.Forms.ToolStripSeparator tsSep12;
        private System.Windows.Forms.ToolStripButton tsbTouchMode;
        private System.Windows.Forms.ToolStripDropDownButton tsbAnnotations;
        private Controls.ToolStripAnnotationDropDown annotationsDropdown;
    }
}
