/*
 * Runs NetworkManager against a local HttpListener whose replies are set through the status and
 * body fields. The tests check how a response envelope maps to a result or an exception, and how
 * transport failures leave requests suspended. The constructor takes a free port, starts the
 * listener and serves on a background task, appending each request's path and query to requested.
 * Dispose closes the listener, which ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Stuff.GameFramework.Network;
using UnityEngine;
using Xunit;

public class NetworkTests : EngineTest
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string root = "http://127.0.0.1:" + FreePort() + "/";
    private readonly List<string> requested = new List<string>();
    private int status = 200;
    private string body;
    private NetworkManager net => NetworkManager.Stuff;

    public NetworkTests()
    {
        listener.Prefixes.Add(root);
        listener.Start();
        // Serve runs on a thread-pool task, which is why its writes to requested are locked.
        Task.Run(Serve);
    }

    // 按当前 status/body 回复每个请求
    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            // Closing the listener makes GetContextAsync throw; catching that ends the loop.
            try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
            lock (requested) requested.Add(ctx.Request.Url.PathAndQuery);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is read and then released.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    private static T Wait<T>(Task<T> task)
    {
        // This pumps engine frames until the task completes, up to 10, and fails the test on
        // timeout instead of blocking on Result.
        Assert.True(EngineDriver.RunUntil(() => task.IsCompleted, 10));
        return task.Result;
    }

    [Fact]
    public void SuccessMapsRetLogicFailureThrowsErr()
    {
        GameNetwork.Init();
        // isBlock makes each request report true to blockInputHandler before it is sent and false
        // after it ends.
        net.RegisterCommand(901, new NetworkCommandInfo { url = root + "item/get", isBlock = true });
        var envelopes = new List<NetMsg<CustomLitJson.JsonData>>();
        var blocks = new List<bool>();
        net.requestSuccessPredealHandler += r => envelopes.Add(r.msgWithRetTypeIsJsonData);
        net.blockInputHandler += b => blocks.Add(b);

        body = "{\"code\":0,\"err\":\"\",\"ret\":{\"id\":11003,\"val\":7},\"time\":1700000000123}";
        // The ret object maps onto ItemInfo, and the dictionary becomes the query string.
        var info = Wait(net.RequestMustSuccessAsync<ItemInfo>(901, new Dictionary<string, string> { { "n", "2" } }));
        Assert.Equal(7, info.val);
        Assert.Equal("/item/get?n=2", requested[0]);
        // The envelope's time field reaches the success handler unchanged.
        Assert.Equal(1700000000123L, Assert.Single(envelopes).time);
        Assert.Equal(new[] { true, false }, blocks);

        // A non-zero code is a logic failure: the request throws NetworkException with err as its
        // message.
        body = "{\"code\":2,\"err\":\"PI_GOLD_LACK\",\"ret\":null}";
        var failed = net.RequestMustSuccessAsync<ItemInfo>(901, null);
        Assert.True(EngineDriver.RunUntil(() => failed.IsCompleted, 10));
        // Task.Exception is an AggregateException, so the thrown exception is its InnerException.
        var e = Assert.IsType<NetworkException>(failed.Exception.InnerException);
        Assert.Equal("PI_GOLD_LACK", e.Message);
        // The success handler is not called for the failed request, though input is still blocked
        // and released.
        Assert.Single(envelopes);
        Assert.Equal(new[] { true, false, true, false }, blocks);
    }

    [Fact]
    public void TransportFailureSuspendsUntilRepostOrDispose()
    {
        int suspends = 0;
        net.anyRequestSuspendCallback += () => suspends++;
        net.RegisterCommand(902, new NetworkCommandInfo { url = root + "flaky" });
        net.RegisterCommand(903, new NetworkCommandInfo { url = "http://127.0.0.1:" + FreePort() + "/down" });

        // A 500 status counts as a transport failure and suspends the request, even with a valid
        // body.
        status = 500;
        body = "{\"code\":0,\"ret\":5}";
        var task = net.RequestMustSuccessAsync<int>(902, null);
        Assert.True(EngineDriver.RunUntil(() => suspends == 1, 10));
        // Stepping frames shows that the request does not retry on its own.
        EngineDriver.Step(0.1f);
        Assert.False(task.IsCompleted);
        status = 200;
        net.RepostAllSuspendedRequest();
        Assert.Equal(5, Wait(task));
        // One request failed and one was reposted.
        Assert.Equal(2, requested.Count);

        // 连不上（无人监听的端口）也挂起；放弃时以 SilentException 失败
        var lost = net.RequestMustSuccessAsync(903, null);
        Assert.True(EngineDriver.RunUntil(() => suspends == 2, 10));
        Assert.False(lost.IsCompleted);
        net.DisposeAllSuspendedReqeust();
        Assert.True(EngineDriver.RunUntil(() => lost.IsCompleted, 10));
        Assert.IsType<SilentException>(lost.Exception.InnerException);
    }

    public override void Dispose()
    {
        listener.Close();
        base.Dispose();
    }
}
