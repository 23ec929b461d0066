/*
 * Routes CodeDOM serialization of a report object through the serializer that the manager
 * registers for Component, adding one report-specific step on each side. Deserialize first clears
 * SectionReport.CurrentMasterReportQueue, ignoring any failure, and then hands the code object to
 * the base serializer. Serialize lets the base serializer produce its output. When that output is
 * a statement collection and the report proxy reports IsSerializing, it makes sure the collection
 * holds an assignment to a MasterReport property, adding one when none is present.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Serializer.Internal;

namespace GrapeCity.ActiveReports.Serializer
{
    /// <summary>
    /// Provides a custom code dom serializer for the SectionReport type
    /// </summary>
    public class ReportCodeDomSerializer : CodeDomSerializer
    {
        /// <summary>
        /// Deserializes the statements within a code dom compile unit 
        /// into an instance of the SectionReport type
        /// </summary>
        /// <param name="manager">The serialization manager</param>
        /// <param name="codeObject">The code dom object that is being deserialized</param>
        public override object Deserialize(
                        IDesignerSerializationManager manager,
                        object codeObject)
        {
            var baseSerializer = GetBaseSerializer(manager);
            try
            {
                // Clearing happens before the base serializer runs, and the empty catch means a
                // failure here never stops deserialization.
                OnSectionReportClear();
            }
            catch
            {
            }
            return baseSerializer.Deserialize(manager, codeObject);
        }

        /// <summary>
        /// Clears SectionReport.CurrentMasterReportQueue.
        /// </summary>
        private static void OnSectionReportClear()
        {
            SectionReport.CurrentMasterReportQueue.Clear();
        }

        public override object Serialize(
                        IDesignerSerializationManager manager,
                        object value)
        {
            object obj = GetBaseSerializer(manager).Serialize(manager, value);
            var report = ReportProxy.FromObject(value);

            if (obj is System.CodeDom.CodeStatementCollection)
            {
                if (report.IsSerializing)
                {
                    bool exists = false;
                    var collection = (System.CodeDom.CodeStatementCollection)obj;
                    // Matches any assignment whose left side is a property reference named
                    // MasterReport, whatever object it targets. The first match ends the scan and
                    // suppresses the insert, so an assignment the base serializer already emitted
                    // is not duplicated.
                    foreach (System.CodeDom.CodeStatement statement in collection)
                    {
                        if (statement is System.CodeDom.CodeAssignStatement)
                        {
                            System.CodeDom.CodeAssignStatement assignStatement = (System.CodeDom.CodeAssignStatement)statement;
                            if (assignStatement.Left is System.CodeDom.CodePropertyReferenceExpression && ((System.CodeDom.CodePropertyReferenceExpression)assignStatement.Left).PropertyName == "MasterReport")
                            {
                                exists = true;
                                break;
                            }
                        }
                    }
                    if (!exists)
                    {
                        // The target expression comes from SerializeToExpression for the same
                        // value, and the proxy's current MasterReport value is wrapped as a
                        // literal; for example, if MasterReport is false, the statement assigns
                        // the literal false.
                        System.CodeDom.CodeAssignStatement assignStatement = new System.CodeDom.CodeAssignStatement(new System.CodeDom.CodePropertyReferenceExpression(this.SerializeToExpression(manager, value), "MasterReport"), new System.CodeDom.CodePrimitiveExpression(report.MasterReport));
                        // The new statement goes in at index 4, after the first four statements of
                        // the base output, rather than at the end.
                        collection.Insert(4, assignStatement);
                    }
                }
            }
            return obj;
        }

        // Gets the base serializer for the specified Component
        private CodeDomSerializer GetBaseSerializer(IDesignerSerializationManager manager)
        {
            // Asks for the serializer registered for Component, not for the value's own type.
            CodeDomSerializer baseSerializer =
             (CodeDomSerializer)manager.GetSerializer(
                        typeof(Component), typeof(CodeDomSerializer));
            return baseSerializer;
        }
    }
}
