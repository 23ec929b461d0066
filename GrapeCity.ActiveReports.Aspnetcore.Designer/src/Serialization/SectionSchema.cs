/*
 * Builds one JSON coder for section-report sections, covering the report, page and group headers
 * and footers and the detail band. The property list in the Abstract chain is shared by every
 * section kind. Each SubClass block adds the properties of one concrete section type. The string
 * given to each SubClass call, such as "Detail", is registered under the "Type" key given to
 * Abstract. Controls inside a section are handed off to ReportControlCoders.Instance, so this
 * schema covers only section-level settings.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    /// <summary>
    /// Holds no state beyond Instance, so callers share the single coder that is built once when
    /// the class is first used.
    /// </summary>
    internal static class SectionSchema
    {
            /// <summary>
            /// The calls must keep their order: Prop calls before the first SubClass apply to all
            /// sections, each SubClass needs its own EndSubclass, and End closes the chain.
            /// PageHeader and PageFooter add nothing, so only the shared properties are coded for
            /// them. Height goes through InchToTwipsConversion rather than a plain number coder.
            /// The JSON key "ColKeepTogether" maps to ColumnGroupKeepTogether, so renaming either
            /// side breaks files that are already saved. Many coders take a value, such as
            /// NewPage.None, Color.Transparent or 1 for ColumnCount.
            /// </summary>
            public static readonly Coder<Section> Instance = JsonCoders.Abstract<Section>("Type")
                    .Prop( "Name", s => s.Name,
                                Coders.String)
                    .Prop( "Height", s => s.Height,
                                InchToTwipsConversion.InchToTwipsDefZero)
                    .Prop( "BackColor", s => s.BackColor,
                                Coders.Color(Color.Transparent))
                    .Prop( "CanGrow", s => s.CanGrow,
                                Coders.BoolDefTrue)
                    .Prop( "CanShrink", s => s.CanShrink,
                                Coders.BoolDefFalse)
                    .Prop( "Tag", s => s.Tag,
                                Coders.AsString)
                    .Prop( "Visible", s => s.Visible,
                                Coders.BoolDefTrue)
                    .Prop("Controls", s => s.Controls,
                                Coders.DefaultEmpty(Coders.Collection<ARControl>(ReportControlCoders.Instance)))
                .SubClass<ReportHeader>("ReportHeader")
                    .Prop( "NewPage", h => h.NewPage,
                                Coders.Enum(NewPage.None))
                    .EndSubclass()
                .SubClass<ReportFooter>("ReportFooter")
                    .Prop( "NewPage", f => f.NewPage,
                                Coders.Enum(NewPage.None))
                    .Prop( "PrintAtBottom", f => f.PrintAtBottom,
                                Coders.BoolDefFalse)
                    .Prop( "KeepTogether", f => f.KeepTogether,
                                Coders.BoolDefFalse)
                    .EndSubclass()
                .SubClass<PageHeader>("PageHeader")
                    .EndSubclass()
                .SubClass<PageFooter>("PageFooter")
                    .EndSubclass()
                .SubClass<GroupHeader>("GroupHeader")
                    .Prop( "NewPage", h => h.NewPage,
                                Coders.Enum(NewPage.None))
                    .Prop( "NewColumn", h => h.NewColumn,
                                Coders.Enum(NewColumn.None))
                    .Prop( "UnderlayNext", h => h.UnderlayNext,
                                Coders.BoolDefFalse)
                    .Prop( "ColKeepTogether", h => h.ColumnGroupKeepTogether,
                                Coders.BoolDefFalse)
                    .Prop( "GroupKeepTogether", h => h.GroupKeepTogether,
                                Coders.Enum(GroupKeepTogether.None))
                    .Prop( "KeepTogether", h => h.KeepTogether,
                                Coders.BoolDefFalse)
                    .Prop( "DataField", h => h.DataField,
                                Coders.OptionalString)
                    .Prop( "RepeatStyle", h => h.RepeatStyle,
                                Coders.Enum(RepeatStyle.None))
                    .Prop( "ColumnLayout", h => h.ColumnLayout,
                                Coders.BoolDefTrue)
                    .EndSubclass()
                .SubClass<GroupFooter>("GroupFooter")
                    .Prop( "NewPage", f => f.NewPage,
                                Coders.Enum(NewPage.None))
                    .Prop("NewColumn", f => f.NewColumn,
                                Coders.Enum(NewColumn.None))
                    .Prop( "PrintAtBottom", f => f.PrintAtBottom,
                                Coders.BoolDefFalse)
                    .Prop( "ColumnLayout", f => f.ColumnLayout,
                                Coders.BoolDefTrue)
                    .Prop( "KeepTogether", f => f.KeepTogether,
                                Coders.BoolDefFalse)
                    .EndSubclass()
                .SubClass<Detail>("Detail")
                    .Prop( "NewPage", d => d.NewPage,
                                Coders.Enum(NewPage.None))
                    .Prop( "NewColumn", d => d.NewColumn,
                                Coders.Enum(NewColumn.None))
                    .Prop( "ColumnCount", d => d.ColumnCount,
                                Coders.Default(Coders.Int32, 1))
                    .Prop( "ColumnDirection", d => d.ColumnDirection,
                                Coders.Enum(ColumnDirection.DownAcross))
                    .Prop( "ColumnSpacing", d => d.ColumnSpacing,
                                Coders.FloatDefZero)
                    .Prop( "RepeatToFill", d => d.RepeatToFill,
                                Coders.BoolDefFalse)
                    .Prop( "KeepTogether", d => d.KeepTogether,
                                Coders.BoolDefFalse)
                    .EndSubclass()
                .End();
    }
}
