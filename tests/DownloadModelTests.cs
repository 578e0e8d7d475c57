/*
 * Calls DownloadModel's private DownloadAsync through reflection to fetch one file from the local
 * server, and compares the written bytes with the served ones.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RalmeDor.Models;
using RalmeDor.Models.Data;
using Xunit;

namespace RalmeDor.Tests
{
    public class DownloadModelTests
    {
        [Fact]
        public async Task DownloadAsync_WritesTheWholeFile()
        {
            // Downloadは引数の製品情報がWPFの型を読み込むためMonoで動かない。その中で1ファイルを取得する処理を直接呼ぶ。
            byte[] content = Enumerable.Range(0, 200000).Select(x => (byte)x).ToArray();
            // The content repeats 0 to 255, so a lost, repeated or reordered chunk of the 200000
            // bytes changes the result.
            using (var server = new LocalHttpServer(path => content))
            using (var destination = new MemoryStream())
            {
                // Found by name as a non-public instance method. A rename or a change of
                // parameters makes GetMethod return null or Invoke throw.
                MethodInfo downloadAsync = typeof(DownloadModel).GetMethod("DownloadAsync", BindingFlags.NonPublic | BindingFlags.Instance);
                // The arguments go in this order: URI, destination stream, progress, two doubles
                // (0 and the content length), then the token.
                var download = (Task<bool>)downloadAsync.Invoke(new DownloadModel(), new object[]
                {
                    new Uri(server.BaseUrl + "/files/Product.zip"), destination, new Progress<DownloadProgressInfo>(), 0d, (double)content.Length, CancellationToken.None,
                });

                Assert.True(await download);
                Assert.Equal(content, destination.ToArray());
            }
        }
    }
}
