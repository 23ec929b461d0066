// Stand-in for the Crystal Reports runtime's report application server object model (CrystalDecisions.ReportAppServer),
// a host program that no registry serves: the members the report importer (067) calls, written from its callers.
// The engine stand-in's objects are their own server objects.
namespace CrystalDecisions.ReportAppServer.CommonObjectModel
{
	/// <summary>Bytes as the server hands them; an interface, as in the server's COM model, so that its member may bear its name.</summary>
	public interface ByteArray
	{
		byte[] ByteArray { get; }
	}

	public class ByteArrayClass : ByteArray
	{
		public ByteArrayClass(byte[] bytes) { Bytes = bytes; }

		public byte[] Bytes { get; }

		byte[] ByteArray.ByteArray => Bytes;
	}
}

namespace CrystalDecisions.ReportAppServer.DataDefModel
{
	public interface ISCRTable
	{
		string Name { get; }

		string QualifiedName { get; }

		string ClassName { get; }
	}

	public interface ISCRTableLink
	{
		CrTableJoinTypeEnum JoinType { get; }
	}

	public enum CrTableJoinTypeEnum
	{
		crTableJoinTypeEqualJoin, crTableJoinTypeLeftOuterJoin, crTableJoinTypeRightOuterJoin, crTableJoinTypeOuterJoin,
		crTableJoinTypeGreaterThanJoin, crTableJoinTypeLessThanJoin, crTableJoinTypeGreaterOrEqualJoin, crTableJoinTypeLessOrEqualJoin,
		crTableJoinTypeNotEqualJoin, crTableJoinTypeAdvance
	}
}

namespace CrystalDecisions.ReportAppServer.ReportDefModel
{
	public interface ISCRReportObject
	{
		int SectionCode { get; }
	}

	public interface ISCRPictureObject : ISCRReportObject
	{
		CommonObjectModel.ByteArray PictureData { get; }
	}
}
