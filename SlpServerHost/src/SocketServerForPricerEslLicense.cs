// Stand-in for the socket server through which the Pricer ESL licence is activated: a licence
// server, which is not rebuilt here. It opens no socket, so every activation request is refused.
namespace SlpServerHost
{
	public class SocketServerForPricerEslLicense
	{
		public void Start()
		{
		}

		public void Stop()
		{
		}
	}
}
