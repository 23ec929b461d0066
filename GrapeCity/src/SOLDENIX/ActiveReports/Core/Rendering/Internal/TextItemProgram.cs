using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;
using static GrapeCity.ActiveReports.PageReportModel.RomUtils;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
	using CheckBox = GrapeCity.ActiveReports.PageReportModel.CheckBox;
    /// <summary>
    /// IReportItemProgram for any text item. This class examines the ReportItem and sets
    /// up the Characteristics according to the expressions encountered.
    /// </summary>
    internal class TextItemProgram<T> : ReportItemProgram<T> where T : TextItem {
        /// <summary>
        /// The ExpressionInfo used to read the text value.
        /// </summary>
        public readonly ExpressionInfo ValueExpression;
        /// <summary>
        /// A function to get the value of the TextItem.
        /// </summary>
        public readonly EvalFunc<object> Value;
        /// <summary>
        /// Flags for this program.
        /// </summary>
        public readonly Characteristics Characteristics;
        /// <summary>
        /// If true then the contents of this item are re-evaluated.
        /// </summary>
        public readonly bool AlwaysEvaluate;

        /// <summary>
        /// Localization resources, when present, may replace the Value expression with a localized
        /// string.
        /// </summary>
        public TextItemProgram(IProgramServices services, T textitem, Content content, StyleProgram style = null)
            : base(services, textitem, content, style)
        {
            var value = services.LocalizationResources != null ?
                RomUtils.GetPropertyValue(services.LocalizationResources, textitem, "Value") :
                null;

            // ValueExpression keeps the expression actually compiled, localized or not, so later
            // checks use the same one.
            var expInfo = ValueExpression = value == null ?
                textitem.Value :
                ExpressionInfo.FromString(value);

            Value = CompileExpression<object>(expInfo);

            // Page-level expressions also count as delayed content, since they can only be
            // resolved once pages exist.
            var isPageLevel = expInfo.IsPageLevelExpression();
            // Document map references also delay content, because the referenced map is built
            // after the items.
            var hasDelayedContent = isPageLevel || expInfo.IsDelayedContentExpression() || expInfo.HasDocumentMapReferences();
            var hasCumulativeExpressions = expInfo.HasCumulativeExpressions();

            Characteristics = Characteristics.None;
            if (hasCumulativeExpressions)
                Characteristics |= Characteristics.IsCumulative;
            if (hasDelayedContent)
                Characteristics |= Characteristics.HasDelayedContent;

            // Page-level, theme-constant and document-map expressions are re-evaluated instead of
            // reusing an earlier result.
            AlwaysEvaluate =
                isPageLevel
                || expInfo.IsThemeConstantsExpression() // causes theme items to reevaluate when a constant is redefined
                || expInfo.HasDocumentMapReferences();

            // The document map path flag is only set for items that are re-evaluated, as a path is
            // only meaningful when recomputed.
            if (AlwaysEvaluate && this.ValueExpression.HasDocumentMapPath())
            {
                Characteristics |= Characteristics.HasDocumentMapPath;
            }
        }
    }

    /// <summary>
    /// IReportItemProgram for TextBox. This class examines the ReportItem and sets
    /// up the Characteristics according to the expressions encountered.
    /// </summary>
    internal sealed class TextBoxProgram : TextItemProgram<TextBox> {
        /// <summary>
        /// The ExpressionInfo from ToggleImage/InitialState
        /// </summary>
        public readonly EvalFunc<string> InitialToggleState;
        public readonly bool IsToggleItem;

        private bool isDynamic;
        private ITextBox staticInstance;
        private object layoutProgram;
        private bool hasDrillthroughAction;

        public ITextBox StaticInstance
        {
            get => staticInstance;
            set => staticInstance = value;
        }

        public object LayoutProgram
        {
            get => layoutProgram;
            set => layoutProgram = value;
        }

        public bool HasDrillthroughAction {
            get => hasDrillthroughAction;
            private set => hasDrillthroughAction = value;
        }

        public TextBoxProgram(IProgramServices services, TextBox textbox, Content content, StyleProgram style = null)
            : base(services, textbox, content, style)
        {
            // A missing initial toggle state compiles to the string "false".
            InitialToggleState = CompileExpression<string>(textbox.ToggleImage.InitialState, "false");
            IsToggleItem = RenderingContext.ToggleMap.IsToggle(Definition);
            // Drillthrough is flagged only when some parameter value depends on data, not when all
            // are constant.
            HasDrillthroughAction = textbox.Action.Drillthrough != null &&
                                    textbox.Action.Drillthrough.Parameters.Any(p => !p.Value.IsConstant)
                                    ;

            //dynamic
            if ((textbox.UserSort != null && !(textbox.UserSort.SortExpression.IsNullOrEmpty())) || IsToggleItem)
                isDynamic = true;
        }

        public override bool IsStatic => !isDynamic && base.IsStatic;
    }

    /// <summary>
    /// Text item program for a check box that also compiles the Checked expression.
    /// </summary>
    internal sealed class CheckBoxProgram : TextItemProgram<CheckBox> {
        public readonly EvalFunc<bool> Checked;
        public CheckBoxProgram(IProgramServices services, CheckBox checkbox, Content content)
            : base(services, checkbox, content)
        {
            Checked = CompileExpression<bool>(checkbox.Checked);
        }
    }
}
