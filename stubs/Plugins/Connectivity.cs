// Stand-in for Plugin.Connectivity: IsConnected is the machine's real network state (an up,
// non-loopback interface), unless a test sets Override.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity;

public class ConnectivityImplementation
{
    /// <summary>Set by a test to force the state; null reads the machine's network.</summary>
    public bool? Override { get; set; }

    public bool IsConnected => Override ?? Machine();

    static bool Machine()
    {
        try
        {
            return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }
        catch { return false; }
    }
}

public static class CrossConnectivity
{
    public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
}
