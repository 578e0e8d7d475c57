/*
 * Checks that AppConstants.LoadAppSettings reads the test configuration, replaces out-of-range and
 * non-boolean values with defaults, and builds the distribution URL from the current UI culture.
 * Parallel test runs are turned off for the whole assembly, because these tests and others write
 * static AppConstants members and the thread's culture.
 */
using System;
using System.Globalization;
using System.Threading;
using RalmeDor.Models.Commons;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalmeDor.Tests
{
    public class AppConstantsTests
    {
        [Fact]
        public void LoadAppSettings_ReadsValuesAndResetsInvalidOnesToDefaults()
        {
            Assert.True(AppConstants.LoadAppSettings());

            Assert.True(AppConstants.LoadUIConfigFile);
            Assert.Equal(TimeSpan.FromSeconds(60), AppConstants.SecondsTimeOutGetDistributedProductInfo);
            Assert.Equal("option", AppConstants.OptionValue);
            // 20000分は上限（1週間）を超えるため既定値、"yes"は真偽値でないため既定値。
            Assert.Equal(1440u, AppConstants.MinutesKeepDownloadFile);
            Assert.False(AppConstants.LoadUpdaterConfigFile);
        }

        [Fact]
        public void LoadAppSettings_BuildsDistributionUrlUnderInvariantCulture()
        {
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            // The finally block puts the original UI culture back, so a failing call cannot leave
            // a changed culture for later tests.
            try
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                Assert.True(AppConstants.LoadAppSettings());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }

            // Under the invariant culture, the language code is "IV", the invariant culture's
            // two-letter name in upper case. CN2 is empty because the region lookup fails.
            Assert.Contains("DriverUpdateInfo?PR=IR&CTI=61&LG2=IV&CN2=&OSV=WIN", AppConstants.DistributionServerURL);
            Assert.EndsWith("&WEBINST=1.0.0.0", AppConstants.DistributionServerURL);
        }

        [Fact]
        public void LoadAppSettings_BuildsCountryFromSpecificCulture()
        {
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CA");
                Assert.True(AppConstants.LoadAppSettings());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }

            // fr-CA is already specific, so its language and region give FR and CA directly.
            Assert.Contains("&LG2=FR&CN2=CA&", AppConstants.DistributionServerURL);
        }
    }
}
