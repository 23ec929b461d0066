/*
 * Creates the tablix parts the wizard assembles: cells, headers, rows, members, groups, columns,
 * corners and their text boxes. With a tablix designer, text boxes come from the designer's
 * default report item, and the corner comes from the designer's existing tablix. Without one,
 * components are created through the base factory and text boxes get the default style. Both modes
 * use the name creation service passed to the base.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TablixGenerator.Core
{
    internal sealed class TablixElementsFactory : BaseElementsFactory
    {
        /// <summary>
        /// A null designer selects the designer-less mode used by GetDefault.
        /// </summary>
        private TablixDesigner _designer { get; }
        
        public static TablixElementsFactory GetDefault(IReportWizardNameCreationService nameCreationService)
        {
            return new TablixElementsFactory(null, nameCreationService);
        }
        
        public TablixElementsFactory(TablixDesigner designer, IReportWizardNameCreationService nameCreationService) : base(nameCreationService)
        {
            _designer = designer;
        }

        /// <summary>
        /// With isExpressionFields true the field name is turned into the default aggregation
        /// expression; otherwise it is used as the expression text itself. The text box keeps its
        /// creation name.
        /// </summary>
        internal TablixCell CreateTablixCell(string sourceFieldName, bool isExpressionFields = true)
        {
            var result = new TablixCell
            {
                CellContents = new CellContents
                {
                    ReportItem = CreateTextBoxForCell(sourceFieldName, isExpressionFields)
                }
            };
            return result;
        }

        /// <summary>
        /// This overload names the text box after dataElementName, unlike the field overload.
        /// </summary>
        internal TablixCell CreateTablixCell(string dataElementName, string expressionValue)
        {
            var result = new TablixCell
            {
                CellContents = new CellContents
                {
                    ReportItem = CreateTextBoxForCell(expressionValue, dataElementName)
                }
            };
            return result;
        }

        /// <summary>
        /// A blank expression gives a corner cell with no contents and no text box.
        /// </summary>
        internal TablixCornerCell CreateTablixCornerCell(string dataElementName, string expressionValue)
        {
            var result = new TablixCornerCell();
            if (string.IsNullOrWhiteSpace(expressionValue))
            {
                return result;
            }

            result.CellContents = new CellContents
            {
                ReportItem = CreateTextBoxForCell(expressionValue, dataElementName),
            };
            return result;
        }

        internal TablixHeader CreateTablixHeader(string dataElementName, string expressionValue, Length size)
        {
            var header = CreateTablixHeader(size);
            header.CellContents = new CellContents
            {
                ReportItem = CreateTextBoxForCell(expressionValue, dataElementName)
            };
            return header;
        }

        internal TablixHeader CreateFieldTablixHeader(string sourceFieldName, Length size, bool isExpression = true)
        {
            var tablixHeader = CreateTablixHeader(size);
            tablixHeader.CellContents = new CellContents
            {
                ReportItem = CreateTextBoxForCell(sourceFieldName, isExpression)
            };
            return tablixHeader;
        }

        internal Tablix CreateTablix()
        {
            return (Tablix)CreateComponent(typeof(Tablix));
        }
        
        /// <summary>
        /// A null or empty cell array gives a row with no cells, to be filled later by the caller.
        /// </summary>
        internal TablixRow CreateTablixRow(Length height, TablixCell[] cells = null)
        {
            var row = new TablixRow {Height = height};
            if (cells != null && cells.Length > 0)
            {
                row.TablixCells.AddRange(cells);
            }

            return row;
        }

        internal TablixCornerRow CreateTablixCornerRow()
        {
            var row = new TablixCornerRow();
            return row;
        }

        /// <summary>
        /// A member without a header is left headerless, such as a detail member.
        /// </summary>
        internal TablixMember CreateTablixMember(TablixHeader tablixHeader = null)
        {
            var member = new TablixMember();
            if (tablixHeader != null)
            {
                member.TablixHeader = tablixHeader;
            }

            return member;
        }

        /// <summary>
        /// Exactly one group expression is always added, and it is an empty expression when no
        /// source field is given. The group name is set only when non-blank.
        /// </summary>
        internal TablixMember CreateTablixGroup(string sourceFieldName = "", string groupName = "", TablixHeader tablixHeader = null)
        {
            var member = new TablixMember()
            {
                Grouping = new Grouping()
            };
            if (tablixHeader != null)
            {
                member.TablixHeader = tablixHeader;
            }
            
            if (!string.IsNullOrWhiteSpace(groupName))
            {
                member.Grouping.Name = groupName;
            }

            var expressionInfo = string.IsNullOrWhiteSpace(sourceFieldName) ? string.Empty : AggregationFactoryBase.CreateDefaultExpression(sourceFieldName);
            
            member.Grouping.GroupExpressions.Add(ExpressionInfo.FromString(expressionInfo));

            return member;
        }

        internal TablixColumn CreateTablixColumn(Length width)
        {
            var column = new TablixColumn {Width = width};
            return column;
        }

        /// <summary>
        /// In designer mode the text box comes from the designer's default report item and keeps
        /// its styles. Only the designer-less path applies the default text box style. The name is
        /// replaced only when a non-blank one is given, otherwise the creation name stays.
        /// </summary>
        private TextBox CreateTextBoxForCell(string expressionValue, string dataElementName = null)
        {
            var textBox = _designer == null ? (TextBox) CreateComponent(typeof(TextBox)) : _designer.DefaultReportItem() as TextBox;
            textBox.Value = ExpressionInfo.FromString(expressionValue);
            if (!string.IsNullOrWhiteSpace(dataElementName))
            {
                textBox.Name = dataElementName;
            }

            if (_designer == null)
            {
                StyleTools.SetDefaultStyleToTextBox(textBox);
            }
            return textBox;
        }

        /// <summary>
        /// Calls passing a bool reach this overload; calls passing a string name reach the one
        /// above. The field name becomes an expression only when isExpressionFields is true.
        /// </summary>
        private TextBox CreateTextBoxForCell(string sourceFieldName, bool isExpressionFields)
        {
            return CreateTextBoxForCell(isExpressionFields ? AggregationFactoryBase.CreateDefaultExpression(sourceFieldName) : sourceFieldName);
        }

        private TablixHeader CreateTablixHeader(Length size)
        {
            return new TablixHeader
            {
                Size = size,
            };
        }

        /// <summary>
        /// The designer's existing corner is returned when available. Otherwise a new corner is
        /// made that is not yet attached to any tablix.
        /// </summary>
        internal TablixCorner GetOrCreateCorner()
        {
            return _designer?.ReportItem?.TablixCorner ?? new TablixCorner();
        }
    }
}
