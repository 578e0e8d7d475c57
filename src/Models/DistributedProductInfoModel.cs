/*
 * Fetches a plain-text listing of downloadable items from the distribution server and parses it
 * into DistributedProductInfo records. GetDistributedProductInfoList first awaits
 * GetStrDistributedProductInfo, which sends a GET through the shared HttpClientModel and returns
 * the body or an empty string. It then hands any non-blank text to MakeDistributedProductInfoList.
 * Errors are logged at both levels, so callers get null when the body is blank or a step throws,
 * and a possibly empty list otherwise.
 */
using RalmeDor.Models.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using RalmeDor.Models.Commons;

namespace RalmeDor.Models
{
    public class DistributedProductInfoModel
    {
        #region public

        public async Task<List<DistributedProductInfo>> GetDistributedProductInfoList(CancellationToken cancellationToken)
        {
            // Null remains the result whenever the body is blank or a step throws, and
            // ProductInfoModel treats that null as a failed lookup.
            List<DistributedProductInfo> distributedProductInfoList = null;

            try
            {
                var strDistributedProductInfo = await GetStrDistributedProductInfo(cancellationToken);
                if (!String.IsNullOrWhiteSpace(strDistributedProductInfo))
                {
                    distributedProductInfoList = MakeDistributedProductInfoList(strDistributedProductInfo);
                }
            }
            catch (Exception e)
            {
                LogHelper.Fatal(e);
            }
            return distributedProductInfoList;
        }

        #endregion public

        #region private

        private async Task<string> GetStrDistributedProductInfo(CancellationToken cancellationToken)
        {
            var uri = new Uri(AppConstants.DistributionServerURL);
            var responseBody = string.Empty;
            try
            {
                // When the request itself fails, HttpClientModel.GetAsync returns null. Reading
                // IsSuccessStatusCode on it then throws, and the catch below turns that into an
                // empty string.
                using (var response = await HttpClientModel.GetInstance(AppConstants.SecondsTimeOutGetDistributedProductInfo).GetAsync(uri, cancellationToken))
                {
                    // A non-success status leaves responseBody empty without throwing, so the
                    // caller sees the same blank result as a network failure.
                    if(response.IsSuccessStatusCode)
                    {
                        response.EnsureSuccessStatusCode();
                        responseBody = await response.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Fatal(e);
                return string.Empty;
            }
            return responseBody;
        }

        private List<DistributedProductInfo> MakeDistributedProductInfoList(string strDistributedProductInfo)
        {
            // Lines are split on Environment.NewLine only, so the listing must use the host's line
            // endings for the keys below to be found one per line.
            var distributedProductInfoTextList = strDistributedProductInfo.Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();
            var distributedProductInfoList = new List<DistributedProductInfo>();
            // A single record is filled across several lines and is only pushed once it is
            // complete.
            var distributedProductInfo = new DistributedProductInfo();

            foreach(var  textItem in distributedProductInfoTextList)
            {
                // A header looks like "[name;os1;os2]". The first part becomes the name and the
                // rest become the supported OS list. For example, "[A;X;Y]" gives name "A" and OS
                // list ["X","Y"], while "[A]" gives an empty OS list because GetRange(1, 0) is
                // used.
                if (textItem.StartsWith("[") && textItem.EndsWith("]"))
                {
                    var nameForDriverUpdateSplitList = textItem.TrimStart('[').TrimEnd(']').Split(';');
                    var nameForDriverUpdate = nameForDriverUpdateSplitList[0];
                    var supportedOSList = nameForDriverUpdateSplitList.ToList().GetRange(1, nameForDriverUpdateSplitList.Length-1);
                    distributedProductInfo.NameForDriverUpdate = nameForDriverUpdate;
                    distributedProductInfo.SupportedOSList = supportedOSList;
                }
                else if (textItem.Contains("DriverVersion"))
                {
                    // The key is matched anywhere in the line, and every occurrence of
                    // "DriverVersion=" is removed. Because of the branch order, a line containing
                    // two key names is read by the earlier branch only.
                    distributedProductInfo.DriverVersion = textItem.Replace("DriverVersion=", string.Empty);
                }
                else if (textItem.Contains("DriverLocation"))
                {
                    distributedProductInfo.DriverLocation = textItem.Replace("DriverLocation=", string.Empty);
                }
                else if (textItem.Contains("DriverSize"))
                {
                    distributedProductInfo.DriverSize = textItem.Replace("DriverSize=", string.Empty);
                }

                // The record is added as soon as all four fields are non-empty, and a fresh one is
                // started. A header that arrives before the record is complete overwrites the name
                // and OS list but keeps the values read earlier. An incomplete record at the end
                // of the text is discarded.
                if(!string.IsNullOrEmpty(distributedProductInfo.NameForDriverUpdate)&&!string.IsNullOrEmpty(distributedProductInfo.DriverVersion)
                    && !string.IsNullOrEmpty(distributedProductInfo.DriverLocation) && !string.IsNullOrEmpty(distributedProductInfo.DriverSize))
                {
                    distributedProductInfoList.Add(distributedProductInfo);
                    distributedProductInfo = new DistributedProductInfo();
                }
            }
            return distributedProductInfoList;
        }

        #endregion private

    }
}
