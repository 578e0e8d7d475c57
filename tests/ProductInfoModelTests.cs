/*
 * Checks that ProductInfoModel, with no option value and UI-config loading turned off, reads the
 * distribution list and then downloads only the plain UI config entry. The entry whose name
 * carries a suffix is passed over.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalmeDor.Models;
using RalmeDor.Models.Commons;
using Xunit;

namespace RalmeDor.Tests
{
    public class ProductInfoModelTests
    {
        [Fact]
        public async Task GetProductInfoList_WithoutOptionValueFetchesThePlainUIConfig()
        {
            // 読めないUI設定を返すため、WPFの型を使う製品情報リストは作られずnullが返る。
            string listBody = null;
            // listBody is set after the server exists, because it needs BaseUrl. The lambda
            // captures the variable and reads its latest value when a request arrives.
            using (var server = new LocalHttpServer(path => Encoding.UTF8.GetBytes(path == "/DriverUpdateInfo" ? listBody : "<root><package /></root>")))
            {
                listBody = string.Join(Environment.NewLine,
                    "[RalmeDor_UI_Config_1_0_0_x_Customer;WIN64;WIN32]",
                    "DriverVersion=1.0.0",
                    $"DriverLocation={server.BaseUrl}/files/RalmeDor_UI_Config_1_0_0_x_Customer.xml",
                    "DriverSize=10",
                    "[RalmeDor_UI_Config_1_0_0;WIN64;WIN32]",
                    "DriverVersion=1.0.0",
                    $"DriverLocation={server.BaseUrl}/files/RalmeDor_UI_Config_1_0_0.xml",
                    "DriverSize=10");
                // These static settings choose the plain config and stay set for later tests.
                AppConstants.DistributionServerURL = $"{server.BaseUrl}/DriverUpdateInfo";
                AppConstants.LoadUIConfigFile = false;
                AppConstants.OptionValue = null;

                Assert.Null(await new ProductInfoModel(WorkType.Download, "en").GetProductInfoList(null, new CancellationTokenSource()));

                // Exactly two requests: the list, then the plain config file. The suffixed entry
                // is never fetched.
                Assert.Equal(new[] { "/DriverUpdateInfo", "/files/RalmeDor_UI_Config_1_0_0.xml" }, server.RequestedPathList);
            }
        }
    }
}
