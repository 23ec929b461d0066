/*
 * Serializes section reports through the standard Component serializer and adds a MasterReport
 * assignment when the output lacks one. Before deserializing, the shared CurrentMasterReportQueue
 * is cleared, ignoring any error, so the base deserialization runs with an empty queue.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Serializer
{
	public class ReportCodeDomSerializer : CodeDomSerializer
	{
		public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
		{
			var baseSerializer = GetBaseSerializer(manager);

			try
			{
				OnSectionReportClear();
			}
			catch
			{
			}

			var obj = baseSerializer.Deserialize(manager, codeObject);
			return obj;

		}

		private static void OnSectionReportClear()
		{
            SectionReport.CurrentMasterReportQueue.Clear();
		}

		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			var baseSerializer = GetBaseSerializer(manager);
			var obj = baseSerializer.Serialize(manager, value);
			var wrapper = SectionReportWrapper.FromObject(value);

			// Runs only when the wrapper reports IsSerializing and the base result is a statement
			// collection. A MasterReport assignment already produced by the base serializer is
			// kept, and no second one is added.
			if (obj is CodeStatementCollection col && wrapper.IsSerializing)
			{
				var hasMasterReport = false;

				foreach (CodeStatement cs in col)
				{
					if (cs is CodeAssignStatement)
					{
						CodeAssignStatement cas = (CodeAssignStatement)cs;
						if (cas.Left is CodePropertyReferenceExpression &&
						    ((CodePropertyReferenceExpression)cas.Left).PropertyName == "MasterReport")
						{
							hasMasterReport = true;
							break;
						}
					}
				}

				if (!hasMasterReport)
				{
					// The added statement assigns wrapper.MasterReport as a literal and is
					// inserted at index 4 of the collection.
					var assignMasterReport = new CodeAssignStatement(
						new CodePropertyReferenceExpression(this.SerializeToExpression(manager, value), "MasterReport"),
						new CodePrimitiveExpression(wrapper.MasterReport));
					col.Insert(4, assignMasterReport);
				}
			}


			return obj;
		}

		private CodeDomSerializer GetBaseSerializer(IDesignerSerializationManager manager)
		{
			return (CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer));
		}
	}
}
