/*
 * Serves HTTP on the loopback address for tests. The constructor picks a free port, starts an
 * HttpListener and a background loop. For each request, the loop records the path and answers with
 * the fixed status and the body that the callback gives for that path. Dispose closes the
 * listener, which makes the pending GetContextAsync throw and so ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace RalmeDor.Tests
{
    /// <summary>
    /// 127.0.0.1 の空きポートで応答するテスト用の配信サーバ。要求されたパスを順に記録する。
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<string, byte[]> _bodyOf;
        private readonly HttpStatusCode _statusCode;

        /// <param name="bodyOf">パスから本文を返す。</param>
        /// <param name="statusCode">応答の状態コード。</param>
        public LocalHttpServer(Func<string, byte[]> bodyOf, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            _bodyOf = bodyOf;
            _statusCode = statusCode;
            // Port 0 lets the OS choose a free port. The TcpListener is stopped so that the
            // HttpListener can bind that port instead.
            var tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)tcpListener.LocalEndpoint).Port}";
            tcpListener.Stop();

            // HttpListener prefixes must end with a slash.
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            // The loop is started without an await; its end is handled by its own catch.
            Task.Run(Answer);
        }

        public string BaseUrl { get; }

        public List<string> RequestedPathList { get; } = new List<string>();

        private async Task Answer()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = await _listener.GetContextAsync();
                    // The path is recorded before the body is built, so tests can check which
                    // requests arrived and in what order.
                    RequestedPathList.Add(context.Request.Url.AbsolutePath);
                    byte[] body = _bodyOf(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = (int)_statusCode;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    // Close sends the response and ends the request, so the client's await can
                    // complete.
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // 停止すると待ち受けが例外で終わる。
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
