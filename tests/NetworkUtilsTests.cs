/*
 * Tests NetworkUtils on the real machine: PING_HOST sets the host the internet check pings, and
 * hostname -I gives the address GetIpAddress should return.
 */
using Talsaro.Network;
using Talsaro.Shell;

namespace Talsaro.Tests;

public class NetworkUtilsTests
{
    [Fact]
    public async Task IsInternetAvailable_TrueForThisMachine_FalseWhileAnotherCheckRuns()
    {
        Environment.SetEnvironmentVariable("PING_HOST", "127.0.0.1");
        Task<bool> first = Task.Run(NetworkUtils.IsInternetAvailable);
        // The delay lets the first check start, so the second one overlaps it and is expected to
        // return false.
        await Task.Delay(500);
        Assert.False(await NetworkUtils.IsInternetAvailable());
        Assert.True(await first);
    }

    [Fact]
    public async Task IsInternetAvailable_FalseWhenPingFails()
    {
        Environment.SetEnvironmentVariable("PING_HOST", "no..host");
        Assert.False(await NetworkUtils.IsInternetAvailable());
    }

    [Fact]
    public void GetIpAddress_IsFirstNonLoopbackIPv4_AndNetworkIsAvailable()
    {
        string expected = Exec.Bash("hostname -I").output.Split(' ', '\n')
            .FirstOrDefault(address => address.Contains('.')) ?? "";
        Assert.Equal(expected, NetworkUtils.GetIpAddress());
        if (expected != "") Assert.True(NetworkUtils.IsNetworkAvailable());
    }
}
