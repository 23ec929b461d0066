/*
 * Compiles an image's value, MIME type, alignments and source into evaluators, and decides whether
 * the image may be treated as static.
 */
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;
using static GrapeCity.ActiveReports.PageReportModel.RomUtils;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal sealed class ImageProgram : ReportItemProgram<GrapeCity.ActiveReports.PageReportModel.Image> {
        public readonly EvalFunc<object> Value;
        public readonly EvalFunc<string> MimeType;
        public readonly EvalFunc<string> HorizontalAlignment;
        public readonly EvalFunc<string> VerticalAlignment;
        public readonly EvalFunc<ImageSource> Source;
        private bool isDynamic;
        private IImage staticInstance;

        /// <summary>
        /// Only stored here; whatever reads IsStatic can keep a prebuilt image in it.
        /// </summary>
        public IImage StaticInstance {
            get => staticInstance;
            set => staticInstance = value;
        }

        public bool HasDrillthroughAction {
            get => hasDrillthroughAction;
            private set => hasDrillthroughAction = value;
        }
        private bool hasDrillthroughAction;

        public ImageProgram(IProgramServices services, GrapeCity.ActiveReports.PageReportModel.Image image, Content content)
            : base(services, image, content, null, false)
        {
            var value = GetLocalizedValue(image, "Value", image.Value, ExpressionInfo.FromString);
            Value = CompileExpression<object>(value);

            var mimeType = GetLocalizedValue(image, "MIMEType", image.MIMEType, ExpressionInfo.FromString);
            // MIME type and both alignments evaluate to an empty string when the model gives no
            // expression.
            MimeType = CompileExpression<string>(mimeType, string.Empty);
            HorizontalAlignment = CompileExpression<string>(image.HorizontalAlignment, string.Empty);
            VerticalAlignment = CompileExpression<string>(image.VerticalAlignment, string.Empty);
            // The Source enum is turned into a string expression so it goes through the same
            // localization lookup and compilation as the other properties.
            var sourceExp = GetLocalizedValue(
                image,
                "Source",
                ExpressionInfo.FromString(image.Source.ToString()),
                ExpressionInfo.FromString);
            // External is the fallback source when no source expression is given.
            Source = CompileExpression<ImageSource>(sourceExp, ImageSource.External);

            // True only when a drillthrough exists and at least one of its parameter values is not
            // a constant.
            HasDrillthroughAction = image.Action.Drillthrough != null &&
                                     image.Action.Drillthrough.Parameters.Any(p => !p.Value.IsConstant)
                                     ;

            // Source is evaluated once with a null context. Any result other than External or
            // Embedded marks the image dynamic, which turns IsStatic off.
            if (IsStatic)
            {
                var src = Source.Invoke(null);
                if(src != ImageSource.External && src != ImageSource.Embedded)
                    isDynamic = true;
            }
        }

        public override bool IsStatic => !isDynamic && base.IsStatic;
    }
}
