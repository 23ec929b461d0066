using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A custom <see cref="System.Drawing.Design.UITypeEditor" /> that provides color choices that support additional editor choices such as theme and transparent.
    /// </summary>
    /// <seealso cref="GrapeCity.ActiveReports.Design.Win.Internal.ColorTypeEditor2" />
    internal sealed class TransparentColorTypeEditor : ColorTypeEditor2
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransparentColorTypeEditor"/> class.
        /// </summary>
        public TransparentColorTypeEditor() : base(true) {}
    }
}
