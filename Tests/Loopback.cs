using System.Net;
using System.Net.Sockets;

static class Loopback
{
    /// <summary>A loopback port that nothing listens on now.</summary>
    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
