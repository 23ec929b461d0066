using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Items that are not an ITreeNode have no children through these interfaces. A walker has to
    /// test each ITreeItem for ITreeNode before recursing.
    /// </summary>
    interface ITreeNode : GrapeCity.ActiveReports.Core.Rendering.Internal.ITreeItem
    {
        System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Core.Rendering.Internal.ITreeItem> GetChildren();
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IPageProcessor
    {
        void ProcessPage(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReport report, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IMetadataDictionary metadata, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutPage page, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ReportSectionBase reportSection);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ITreeItem
    {
        object Item { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IPartItemContextFactory
    {
        GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext CreatePartItemContext(GrapeCity.ActiveReports.PageReportModel.Report libraryReport, ResourceLocator reportItemResourceLocator);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Each AppendPattern method returns a bool that callers need to check. Labels are appended one
    /// char at a time through their own two methods, separate from the patterns.
    /// </summary>
    interface IBarPatternWriter
    {
        bool AppendPattern505(string data505);
        bool AppendPattern93(string data93);
        void GuardBar(bool startEnd);
        bool AppendPatternS2(string dataS2);
        bool AppendPatternS(string dataS);
        bool AppendPatternS4(string dataS4);
        bool AppendPattern412(string data412);
        IEnumerable<BarPatternBuffer.BufferItem> Items { get; }

        void AppendLabel(char ch);
        void AppendChecksumLabel(char ch);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// The null defaults for dataSource and parameters are supplied at the call site from the
    /// delegate type. Methods or lambdas bound to the delegate must still handle null for both.
    /// </summary>
    delegate System.Data.IDbCommand DbCommandFactory(GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource = null, GrapeCity.Enterprise.Data.DataEngine.DataParameter[] parameters = null);
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IReportPartResolver
    {
        GrapeCity.ActiveReports.PageReportModel.ReportItem GetReportPartItem(GrapeCity.ActiveReports.PageReportModel.PartItem reportPartName);
        ResourceLocator ResourceLocator { get; }
        GrapeCity.ActiveReports.PageReportModel.Report Report { get; }
        GrapeCity.ActiveReports.PageReportModel.ReportPart GetReportPart(string reportPartName);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IBlockBox
    {
        GrapeCity.ActiveReports.PageReportModel.Length Width { get; }
        GrapeCity.ActiveReports.PageReportModel.Length Height { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.BlockBox ContainingBlock { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Length and the indexer are ulong, standing for the DOM's unsigned long, and valid indexes
    /// run from 0 to Length - 1. C# will not compare an int counter with a ulong Length, so loop
    /// with a ulong. IStyleSheetList, ICssRuleList and ICssValueList follow the same convention.
    /// </summary>
    interface IMediaList
    {
        ulong Length { get; }
        string MediaText { get; }
        string this[ulong index] { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// ICssStyleSheet extends this interface with CssRules and OwnerRule. Code holding only an
    /// IStyleSheet must type-test to reach the rules.
    /// </summary>
    interface IStyleSheet
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.IMediaList Media { get; }
        string Title { get; }
        string Href { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.IStyleSheet ParentStyleSheet { get; }
        System.Xml.XmlNode OwnerNode { get; }
        bool Disabled { get; }
        string Type { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IStyleSheetList
    {
        ulong Length { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.IStyleSheet this[ulong index] { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ICharsetRule : GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule
    {
        string Encoding { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IImportRule : GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleSheet StyleSheet { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.IMediaList Media { get; }
        string Href { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IMediaRule : GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRuleList CssRules { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.IMediaList Media { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IStyleRule : GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleDeclaration Style { get; }
        string SelectorText { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Check PrimitiveType before picking a getter, since there is one getter per kind of value
    /// (float, string, counter, rect, colour). GetFloatValue takes the unit the number should be
    /// returned in.
    /// </summary>
    interface ICssPrimitiveValue
    {
        GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType PrimitiveType { get; }
        double GetFloatValue(GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType unitType);
        string GetStringValue();
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICounter GetCounterValue();
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRect GetRectValue();
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRgbColor GetRgbColorValue();
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// This is the base of the six rule interfaces in this file: IStyleRule, IImportRule,
    /// IMediaRule, IFontFaceRule, IPageRule and ICharsetRule.
    /// </summary>
    interface ICssRule
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleSheet ParentStyleSheet { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule ParentRule { get; }
        GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssRuleType Type { get; }
        string CssText { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ICssRuleList
    {
        ulong Length { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule this[ulong Item] { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// GetPropertyValue returns text, GetPropertyCssValue returns a parsed value, and GetProperty
    /// returns the full ICssProperty with its cascade data. ContainsProperty answers presence
    /// directly, without relying on what those getters return for a missing name.
    /// </summary>
    interface ICssStyleDeclaration
    {
        GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PropertyPriority GetPropertyPriority(string propertyName);
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssValueBase GetPropertyCssValue(string propertyName);
        string GetPropertyValue(string propertyName);
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssProperty GetProperty(string propertyName);
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule ParentRule { get; }
        string CssText { get; }
        bool ContainsProperty(string propertyName);
        GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors PseudoContext { get; }
        System.Collections.Generic.IEnumerable<string> PropertyNames { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IPageRule : GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule
    {
        string SelectorText { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleDeclaration Style { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ICssStyleSheet : GrapeCity.ActiveReports.Core.Rendering.Internal.IStyleSheet
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRuleList CssRules { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssRule OwnerRule { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ICssValueList : GrapeCity.ActiveReports.Core.Rendering.Internal.ICssValueBase
    {
        ulong Length { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssValueBase this[ulong index] { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// GetOverrideStyle and IComputedStyleProvider.GetComputedStyle take the same element and
    /// pseudo-element pair, so both styles are looked up per element and pseudo-element.
    /// </summary>
    interface IOverrideStyleProvider : GrapeCity.ActiveReports.Core.Rendering.Internal.IStyleSheetHost
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleDeclaration GetOverrideStyle(System.Xml.XmlElement elt, GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors pseudoElt);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ICssStyleSheetFactory
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleSheet CreateCssStyleSheet(string title, string media);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IComputedStyleProvider
    {
        GrapeCity.ActiveReports.Core.Rendering.Internal.ICssStyleDeclaration GetComputedStyle(System.Xml.XmlElement elt, GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.PseudoSelectors pseudoElt);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Parent is an ILayoutBox while Children are LayoutBox2, so walking down yields the concrete
    /// type but walking up yields only the interface.
    /// </summary>
    interface ILayoutBox
    {
        System.Drawing.SizeF ChildSize { get; }
        System.Drawing.SizeF MaxSize { get; }
        GrapeCity.ActiveReports.Core.Rendering.Internal.ILayoutBox Parent { get; }
        System.Collections.Generic.IList<GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox2> Children { get; }
        System.Drawing.PointF CurrentOffset { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface IBorderRenderer
    {
        void DrawBorder(GrapeCity.ActiveReports.Core.Rendering.Internal.BoxStyle boxInfo, System.Drawing.PointF start, System.Drawing.PointF end, GrapeCity.ActiveReports.Drawing.IDrawingCanvas canvas, GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BoxSide boxSide);
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// IsValid, ValidationState and ErrorMessage are read-only, so Validate is the only member of
    /// this interface that can change them.
    /// </summary>
    interface IParameterValidator
    {
        void Validate(GrapeCity.ActiveReports.Core.Rendering.Internal.ValidationContext ctx);
        bool IsValid { get; }
        GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValidationError ValidationState { get; }
        string ErrorMessage { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    interface ILineLayout : GrapeCity.ActiveReports.Core.Rendering.Internal.ILayoutBox, GrapeCity.ActiveReports.Core.Rendering.Internal.IPageBreakSettings
    {
        void Reset();
        GrapeCity.ActiveReports.Core.Rendering.Internal.LineBox RequestLineBox(GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox2 box);
        /// <summary>
        /// ResizeLineBox returns a LineBox, so continue with the returned box rather than the one
        /// passed in.
        /// </summary>
        GrapeCity.ActiveReports.Core.Rendering.Internal.LineBox ResizeLineBox(GrapeCity.ActiveReports.Core.Rendering.Internal.LineBox linebox, GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox2 box, System.Drawing.SizeF size);
        void CommitLineBox(GrapeCity.ActiveReports.Core.Rendering.Internal.LineBox lineBox, bool isFullLine);
        System.Collections.Generic.IList<GrapeCity.ActiveReports.Core.Rendering.Internal.LineBox> Lines { get; }
        void EstablishFloatBox(GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox2 box);
        System.Collections.Generic.IList<GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox2> Floats { get; }
        bool RequestFloatClearance(GrapeCity.ActiveReports.FormattedText.Layout.Clearance clearance);
        void EstablishPositionedBox(GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox2 box);
        System.Collections.Generic.IList<GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox2> PositionedBoxes { get; }
        System.Drawing.SizeF TopLeftOffset { get; }
        System.Drawing.SizeF BottomRightOffset { get; }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// OrphanMinimum and WidowMinimum follow CSS orphans and widows. They are the fewest lines a
    /// block may leave at the bottom of a page before a break, and at the top of the next page
    /// after it.
    /// </summary>
    interface IPageBreakSettings
    {
        int OrphanMinimum { get; }
        int WidowMinimum { get; }
        GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakBefore { get; }
        GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakAfter { get; }
        GrapeCity.ActiveReports.FormattedText.Layout.Boxes.PageBreak PageBreakInside { get; }
        System.Collections.Generic.List<GrapeCity.ActiveReports.Core.Rendering.Internal.LayoutBox2> SortedChildren { get; }
        bool ContentCanOverflow { get; }
    }
}
