/*
 * Wraps the standard component CodeDom serializer for section reports. Deserialize clears
 * SectionReport.CurrentMasterReportQueue before delegating and ignores any failure of that clear.
 * Serialize delegates first. Then, when the result is a statement collection and the report
 * wrapper reports it is serializing, it makes sure the statements assign a MasterReport property.
 * If no assignment to a property of that name exists, it inserts one that sets the wrapper's
 * MasterReport value as a primitive expression.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Serializer
{
    public class ReportCodeDomSerializer : CodeDomSerializer
    {
        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            CodeDomSerializer BaseSerializer = GetBaseSerializer(manager);
            try
            {
                OnSectionReportClear();
            }
            catch
            {
            }
            object ret = BaseSerializer.Deserialize(manager, codeObject);
            return ret;
        }

        static void OnSectionReportClear()
        {
            SectionReport.CurrentMasterReportQueue.Clear();
        }

        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            CodeDomSerializer BaseSerializer = GetBaseSerializer(manager);
            object ret = BaseSerializer.Serialize(manager, value);
            //MasterReport情報は、リソースでは無いのでリソースでシリアライズ対象外
            SectionReportWrapper wrapper = SectionReportWrapper.FromObject(value);
            if (ret is CodeStatementCollection && wrapper.IsSerializing)
            {
                bool existsMasterReport = false;
                var statementCollection = (CodeStatementCollection)ret;
                // The search stops at the first assignment whose left side is a property named
                // MasterReport, whatever object that property belongs to.
                foreach (CodeStatement statement in statementCollection)
                {
                    if (statement is CodeAssignStatement)
                    {
                        CodeAssignStatement assignStatement = (CodeAssignStatement)statement;
                        if (assignStatement.Left is CodePropertyReferenceExpression)
                        {
                            if (((CodePropertyReferenceExpression)assignStatement.Left).PropertyName == "MasterReport")
                            {
                                // 以前 MasterReport プロパティはコードを保持していたため、新規追加分のみ挿入する
                                existsMasterReport = true;
                                break;
                            }
                        }
                    }
                }
                if (!existsMasterReport)
                {
                    var assign = new CodeAssignStatement(
                        new CodePropertyReferenceExpression(this.SerializeToExpression(manager, value), "MasterReport"),
                        new CodePrimitiveExpression(wrapper.MasterReport));
                    // Index 4 makes the new assignment the fifth statement; with 6 statements, the
                    // old fifth moves to sixth. A collection with fewer than 4 statements makes
                    // Insert throw ArgumentOutOfRangeException.
                    statementCollection.Insert(4, assign); // 標準のコードが CodePropertyReferenceExpression->CodeAssignStatement->CodePropertyReferenceExpression->CodePropertyReferenceExpressionとなっているのでその位置に挿入
                }
            }
            return ret;
        }

        private CodeDomSerializer GetBaseSerializer(IDesignerSerializationManager manager)
        {
            // Asks for the serializer registered for System.ComponentModel.Component rather than
            // for the value's own type.
            return (CodeDomSerializer)manager.GetSerializer(typeof(System.ComponentModel.Component), typeof(CodeDomSerializer));
        }
    }
}
