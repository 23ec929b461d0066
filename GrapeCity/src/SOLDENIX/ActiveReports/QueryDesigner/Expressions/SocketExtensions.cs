/*
 * Reads request bytes from a socket after waiting briefly for data to arrive. Any error is turned
 * into a zero count, so callers cannot tell it apart from no data.
 */
using System.Net.Sockets;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class SocketExtensions
    {
        public static int WaitForRequestBytes(this Socket socket)
        {
            try
            {
                int count = socket.Available;
                if (count == 0)
                {
                    if (socket.Connected)
                    {
                        // Poll blocks for up to 100000 microseconds (0.1 s) until data is
                        // readable, and then Available is read again.
                        socket.Poll(100000, SelectMode.SelectRead);
                    }
                }
                return socket.Available;
            }
            catch
            {
            }
            return 0;
        }

        public static int Read(this Socket socket, byte[] buffer, int offset, int count)
        {
            // Receive is skipped when nothing arrived within the wait, so it never blocks
            // indefinitely on an idle client.
            if (WaitForRequestBytes(socket) == 0)
            {
                return 0;
            }

            try
            {
                return socket.Receive(buffer, offset, count, SocketFlags.None);
            }
            catch
            {
                return 0;
            }
        }
    }
}
