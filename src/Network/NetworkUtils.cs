/*
 * Reports the network state: whether any interface is available, the first IPv4 address on an
 * active non-loopback interface, and whether pings to an outside host succeed. The ping check runs
 * behind one shared static semaphore, so only one check is in flight at a time.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Talsaro.Network;

public static class NetworkUtils
{
    /// <summary>
    /// One slot shared by every caller of IsInternetAvailable.
    /// </summary>
    static readonly SemaphoreSlim semaphore = new (1, 1);

    public static bool IsNetworkAvailable()
    {
        return NetworkInterface.GetIsNetworkAvailable();
    }

    public static string GetIpAddress()
    {
        foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (item.NetworkInterfaceType != NetworkInterfaceType.Loopback && item.OperationalStatus == OperationalStatus.Up)
            {
                foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                {
                    // Only IPv4 addresses count. The first match in enumeration order is returned,
                    // so with several active interfaces the choice depends on the order the OS
                    // gives.
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ip.Address.ToString();
                    }
                }
            }
        }
        // An empty string means no active interface had an IPv4 address.
        return "";
    }

    public static async Task<Boolean> IsInternetAvailable()
    {
        // DO NOT REMOVE THIS -- Allow only one thread to check the internet connection
        if (!await semaphore.WaitAsync(TimeSpan.Zero))
        {
            Console.WriteLine("Another thread is already checking the internet connection...");
            // A caller that finds the check already running gets false at once, which here means
            // busy rather than offline.
            return false;
        }
        try
        {
            Console.WriteLine("Checking internet connection...");
            var result = Talsaro.Shell.Exec.Bash($"ping -c 4 {Environment.GetEnvironmentVariable("PING_HOST") ?? "8.8.8.8"}"); // send 4 pings to PING_HOST, Google's DNS server when unset
            // A nonzero exit code from the ping command reports no connection.
            if (result.exitCode == 0)
            {
                Console.WriteLine("Internet connection is available!");
                return true;
            }
            Console.WriteLine("Failed to check internet connection...");
            return false;
        }
        catch
        {
            Console.WriteLine("Failed to check internet connection...");
            return false;
        }
        finally
        {
            // Released in finally so that an exception does not keep the slot taken, which would
            // make every later call return false.
            semaphore.Release();
        }
    }
}
