/*
 * Runs DistributedProductInfoModel against a LocalHttpServer that serves a fixed section-style
 * body. It checks how sections are parsed, that a section with missing fields is dropped, and that
 * a failed HTTP status yields null.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalmeDor.Models;
using RalmeDor.Models.Commons;
using Xunit;

namespace RalmeDor.Tests
{
    public class DistributedProductInfoModelTests
    {
        /// <summary>
        /// 127.0.0.1 の配信サーバから配信製品情報を取得する。
        /// </summary>
        private static async Task<System.Collections.Generic.List<Models.Data.DistributedProductInfo>> GetListFrom(HttpStatusCode statusCode, string body)
        {
            // Every request path gets the same body. The model finds the server only through the
            // static DistributionServerURL, which this helper overwrites.
            using (var server = new LocalHttpServer(path => Encoding.UTF8.GetBytes(body), statusCode))
            {
                AppConstants.DistributionServerURL = $"{server.BaseUrl}/DriverUpdateInfo?PR=IR";
                return await new DistributedProductInfoModel().GetDistributedProductInfoList(CancellationToken.None);
            }
        }

        [Fact]
        public async Task GetDistributedProductInfoList_ParsesSectionsAndLeavesOutIncompleteOne()
        {
            // Each header holds a name and then a semicolon-separated OS list. The middle section
            // has no location or size, and is expected to be dropped while the order of the others
            // is kept.
            string body = string.Join(Environment.NewLine,
                "[RalmeDor;WIN64;WIN32]",
                "DriverVersion=1.1.0.0",
                "DriverLocation=http://127.0.0.1/files/MivoTro_Setup.exe",
                "DriverSize=1234",
                "[Incomplete;WIN64]",
                "DriverVersion=9.9",
                "[Firmware_1_2;WIN64]",
                "DriverVersion=1.2.0",
                "DriverLocation=http://127.0.0.1/files/Firmware_1.2.0.bin",
                "DriverSize=56");

            var list = await GetListFrom(HttpStatusCode.OK, body);

            Assert.Equal(2, list.Count);
            Assert.Equal("RalmeDor", list[0].NameForDriverUpdate);
            Assert.Equal(new[] { "WIN64", "WIN32" }, list[0].SupportedOSList);
            Assert.Equal("1.1.0.0", list[0].DriverVersion);
            // The file name is the last segment of DriverLocation; the size is DriverSize parsed
            // to the number 1234.
            Assert.Equal("MivoTro_Setup.exe", list[0].GetFileName());
            Assert.Equal(1234, list[0].GetBytesFileSize());
            Assert.Equal("Firmware_1_2", list[1].NameForDriverUpdate);
            Assert.Equal("1.2.0", list[1].DriverVersion);
            Assert.Equal("56", list[1].DriverSize);
        }

        [Fact]
        public async Task GetDistributedProductInfoList_ReturnsNullWhenServerFails()
        {
            // A 500 status gives null even though the body could be parsed.
            Assert.Null(await GetListFrom(HttpStatusCode.InternalServerError, "[RalmeDor]"));
        }
    }
}
