/*
 * Wraps the generic component serializer for reports. Deserializing first clears the pending
 * master report queue, and serializing post-processes the base output so that a MasterReport
 * assignment is present. Both directions hand the real work to the serializer the manager returns
 * for Component.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Serializer
{
    public class ReportCodeDomSerializer : CodeDomSerializer
    {
        /// <summary>
        /// The base serializer is fetched before the queue is cleared, and any failure while
        /// clearing is ignored so that loading still goes ahead.
        /// </summary>
        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            CodeDomSerializer codeDomSerializer = GetBaseSerializer(manager);
            try
            {
                // on environment.quit SectionReport.CurrentMasterReportQueue is not cleared sometimes
                // So it leads MasterReport cannot be associated after VS restarted (eg. Orcas SP1)
                OnSectionReportClear();
            }
            catch
            {
            }
            return codeDomSerializer.Deserialize(manager, codeObject);
        }

        private static void OnSectionReportClear()
        {
            SectionReport.CurrentMasterReportQueue.Clear();
        }

        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            object result = GetBaseSerializer(manager).Serialize(manager, value);
            SectionReportWrapper report = (SectionReportWrapper.FromObject(value));

            // Only a statement collection produced while the wrapper reports IsSerializing is
            // changed; any other result is returned exactly as the base produced it.
            if (result is CodeStatementCollection && report.IsSerializing)
            {
                bool containsMaterReport = false;
                CodeStatementCollection collection = (CodeStatementCollection)result;
                // Scans for an existing assignment to a property named MasterReport and stops at
                // the first match, so the statement is never added twice.
                foreach (CodeStatement item in collection)
                {
                    if (item is CodeAssignStatement)
                    {
                        CodeAssignStatement assignStatement = (CodeAssignStatement)item;

                        if (assignStatement.Left is CodePropertyReferenceExpression &&
                            ((CodePropertyReferenceExpression)assignStatement.Left).PropertyName == "MasterReport")
                        {
                            containsMaterReport = true;

                            break;
                        }
                    }
                }
                // insert master report serialization code.
                // GetBaseSerializer(manager).Serialize  does not serialize MasterReport property since it is not visible property.
                if (!containsMaterReport)
                {
                    // The assignment target names the report through SerializeToExpression, and
                    // the assigned value is the wrapper's MasterReport wrapped as a primitive
                    // expression.
                    CodeAssignStatement masterReportExp = new CodeAssignStatement(
                        new CodePropertyReferenceExpression(SerializeToExpression(manager, value), "MasterReport"),
                        new CodePrimitiveExpression(report.MasterReport));
                    // Inserting at index 4 needs at least four statements already in the
                    // collection; otherwise it throws ArgumentOutOfRangeException.
                    collection.Insert(4, masterReportExp);
                }

            }
            return result;
        }

        private CodeDomSerializer GetBaseSerializer(IDesignerSerializationManager manager)
        {
            return (CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer));
        }
    }
}
