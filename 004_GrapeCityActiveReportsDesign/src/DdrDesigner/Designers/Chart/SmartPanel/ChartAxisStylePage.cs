using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Line-style page for an axis: the border style and the end cap.
    /// </summary>
    internal sealed partial class ChartAxisStylePage : ChartAxisPageBase
    {
        // The UI components, which will be shown on the page;
        private StyleBorderEditor _axisStyleEditor;
        private ChildPanelHeadingLabel _headingLabel;
        private TypedValueEditor _axisEndCapEditor;

        private const string AxisEndCapPropertyName = "AxisEndCap";

        /// <summary>
        /// Initializes a new instance of <see cref="ChartAxisStylePage"/> class for the smart panel container.
        /// </summary>
        /// <param name="styleDesigner">Style designer to edit axis style.</param>
        /// <param name="chartDesigner">The chart designer.</param>
        /// <param name="isCategoryAxis"><c>True</c> when it is category axis.</param>
        public ChartAxisStylePage(StyleDesigner styleDesigner, ChartDesigner chartDesigner, bool isCategoryAxis)
            : base(chartDesigner, isCategoryAxis, "LineStyle_Panel")
        {
            // The axis style comes from the caller at first; after that, OnSelectedAxisChanged
            // builds its own style designer from SelectedAxis.
            InitializeComponent(styleDesigner);
        }

        private void InitializeComponent(StyleDesigner axisStyle)
        {
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            _axisStyleEditor = new StyleBorderEditor(ServiceProvider, axisStyle, Chart,
                showOwnerProperties: true, ChartAxes.AxisBorder, null, true);

            _axisEndCapEditor = new TypedValueEditor(ServiceProvider,
                LayoutStyle.LabelAbove, ChartAxes.AxisStyleEndCap,
                SelectedAxis, AxisEndCapPropertyName);

            using(new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _headingLabel.Text = ChartAxes.AxisLineStyleTitle;
                _axisEndCapEditor.Indentions = 1;

                Controls.Add(_headingLabel);
                Controls.Add(_axisStyleEditor);
                Controls.Add(_axisEndCapEditor);
            }
        }

        /// <summary>
        /// A new style designer is made for the new axis's style, because the editor has to rebind
        /// to a different style object.
        /// </summary>
        protected override void OnSelectedAxisChanged()
        {
            // Bind the controls of current page to the member of selected axis.
            StyleDesigner newStyle = new StyleDesigner(SelectedAxis.Style, Chart)
                                         {Site = Chart.Site};
            _axisStyleEditor.RebindStyle(newStyle);
            _axisEndCapEditor.ComponentProperty = ComponentProperty.Create(SelectedAxis, AxisEndCapPropertyName);
        }
    }
}
