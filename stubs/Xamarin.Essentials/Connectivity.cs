// Stand-in for Xamarin.Essentials.Connectivity: the phone's network access, set by the phone (network on|off).
namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        // Device input: the network goes on or off.
        public static void SetNetworkAccess(NetworkAccess access)
        {
            NetworkAccess = access;
        }
    }
}
