/*
 * Checks how APIUtils turns answers from localhost:3030 into results. Serve puts a one-shot HTTP
 * listener on that port, runs the call while the listener waits for one request, and hands back
 * the call's result. Each InlineData row gives the status, body and expected value, covering
 * success, a missing field, a server error and no server at all.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Talsaro.API;
using static Talsaro.API.APIUtils;

namespace Talsaro.Tests;

public class APIUtilsTests
{
    // Answers one request on localhost:3030 while the call runs: status 0 serves nothing, another path gets 404.
    static async Task<T> Serve<T>(string path, int status, string body, Func<Task<T>> call)
    {
        // Status 0 starts no listener, so the call meets a closed port; the status theory expects
        // None then, not Failed.
        if (status == 0) return await call();
        using HttpListener listener = new ();
        listener.Prefixes.Add("http://localhost:3030/");
        listener.Start();
        // Answering runs on its own task so the call can run at the same time; awaiting serve
        // afterwards lets an error in answering fail the test.
        Task serve = Task.Run(async () =>
        {
            HttpListenerContext context = await listener.GetContextAsync();
            context.Response.StatusCode = context.Request.Url!.AbsolutePath == path ? status : 404;
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
            context.Response.Close();
        });
        T result = await call();
        await serve;
        return result;
    }

    [Theory]
    [InlineData(200, """{"code": "123456", "uuid": "u-1"}""", "123456")]
    [InlineData(200, """{"uuid": "u-1"}""", "")]
    [InlineData(500, "", "")]
    public async Task GetProvisionCode(int status, string body, string expected)
    {
        Assert.Equal(expected, await Serve("/code", status, body, APIUtils.GetProvisionCode));
    }

    [Theory]
    [InlineData(200, "\"requested\"", ProvisioningStatus.Requested)]
    [InlineData(200, "\"done\"", ProvisioningStatus.Done)]
    [InlineData(200, "\"none\"", ProvisioningStatus.None)]
    [InlineData(500, "", ProvisioningStatus.Failed)]
    [InlineData(0, "", ProvisioningStatus.None)]
    public async Task GetProvisioningStatus(int status, string body, ProvisioningStatus expected)
    {
        Assert.Equal(expected, await Serve("/status", status, body, APIUtils.GetProvisioningStatus));
    }

    // Polling must not leave a connection open after each call.
    [Fact]
    public async Task GetProvisioningStatusClosesItsConnection()
    {
        using TcpListener listener = new (IPAddress.Loopback, 3030);
        listener.Start();
        Task<ProvisioningStatus> call = APIUtils.GetProvisioningStatus();
        using Socket socket = await listener.AcceptSocketAsync();
        byte[] buffer = new byte[4096];
        await socket.ReceiveAsync(buffer);
        // The exact Content-Length lets the client finish reading without the server closing
        // first.
        await socket.SendAsync("HTTP/1.1 200 OK\r\nContent-Length: 6\r\n\r\n\"done\""u8.ToArray());
        Assert.Equal(ProvisioningStatus.Done, await call);
        // Zero bytes means the client closed its side; the five-second limit fails the test
        // instead of hanging.
        Assert.Equal(0, await socket.ReceiveAsync(buffer).WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Theory]
    [InlineData(200, """{"name": "robot-7"}""", "robot-7")]
    [InlineData(404, "", "")]
    public async Task GetPlatformDeviceName(int status, string body, string expected)
    {
        Assert.Equal(expected, await Serve("/name", status, body, APIUtils.GetPlatformDeviceName));
    }
}
