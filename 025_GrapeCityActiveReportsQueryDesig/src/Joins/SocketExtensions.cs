/*
 * Socket reads that wait briefly for data and report every failure as zero bytes instead of
 * throwing.
 */
using System.Net.Sockets;
namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal static class SocketExtensions
{
    public static int Read(this Socket socket, byte[] buffer, int offset, int size)
    {
        if (WaitForRequestBytes(socket) == 0)
        {
            return 0;
        }
        try
        {
            // A Receive that throws also returns 0, the same value as no data.
            return socket.Receive(buffer, offset, size, SocketFlags.None);
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns the bytes available now or, for a connected socket, after a poll of up to 100 ms
    /// (100000 microseconds); any exception gives 0.
    /// </summary>
    public static int WaitForRequestBytes(this Socket socket)
    {
        try
        {
            int available = socket.Available;
            if (available != 0)
            {
                return available;
            }
            if (socket.Connected)
            {
                socket.Poll(100000, SelectMode.SelectRead);
            }
            return socket.Available;
        }
        catch
        {
        }
        return 0;
    }
}
