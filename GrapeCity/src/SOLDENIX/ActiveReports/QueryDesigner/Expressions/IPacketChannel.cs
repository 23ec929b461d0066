/*
 * Declares a two-way channel in which Receive yields an input stream and Send takes raw packet
 * bytes.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal interface IPacketChannel
	{
		InputStream Receive();

		void Send(byte[] packet);
	}
}
