/*
 * Fixed integer sizes for tablix designer group bands, body offsets, line thickness and header
 * group indents and intervals, kept together so the layout code shares one set of values.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    internal static class TxDesignerSizes
    {
        public const int BodyGroupHeight = 12;

        public const int BodyGroupOffset = 2;

        public const int LineThickness = 3;

        public const int HeaderGroupsIndent = 2;

        public const int HeaderGroupsInterval = 1;

        public const int HeaderGroupHeight = 2;

        public const int WhiteStuffThickness = 1;
    }
}
