/*
 * Unit tests for the shared helpers: merging numbered part files, comparing versions, the
 * encryption round trip, the supported-language lookup, and the stream copy extension with
 * progress and cancellation.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RalmeDor.Models.Commons;
using Xunit;

namespace RalmeDor.Tests
{
    public class CommonsTests
    {
        [Fact]
        public void Merge_JoinsPartsInOrderOfTheirNumbers()
        {
            string sourceDirectoryPath = Path.Combine(Path.GetTempPath(), "RalmeDor.Tests.Merge");
            string destinationDirectoryPath = Path.Combine(sourceDirectoryPath, "merged");
            // Creating the "merged" subdirectory also creates the source directory above it.
            Directory.CreateDirectory(destinationDirectoryPath);
            // The parts are written out of order. Their suffixes 1, 2 and 10 must be ordered as
            // numbers; text order would give 1, 10, 2 and the content "acb". Files with a
            // non-numeric suffix or another base name must be left out.
            File.WriteAllText(Path.Combine(sourceDirectoryPath, "Product.zip.10"), "c");
            File.WriteAllText(Path.Combine(sourceDirectoryPath, "Product.zip.2"), "b");
            File.WriteAllText(Path.Combine(sourceDirectoryPath, "Product.zip.1"), "a");
            File.WriteAllText(Path.Combine(sourceDirectoryPath, "Product.zip.txt"), "x");
            File.WriteAllText(Path.Combine(sourceDirectoryPath, "Other.zip.3"), "x");

            string mergedFilePath = FileConverter.Merge("Product.zip", sourceDirectoryPath, destinationDirectoryPath);

            Assert.Equal(Path.Combine(destinationDirectoryPath, "Product.zip"), mergedFilePath);
            Assert.Equal("abc", File.ReadAllText(mergedFilePath));
            // Null is returned when no part of the named file exists.
            Assert.Null(FileConverter.Merge("Missing.zip", sourceDirectoryPath, destinationDirectoryPath));
            Directory.Delete(sourceDirectoryPath, true);
        }

        [Fact]
        public void IsUpperVersion_ComparesVersionsAndRejectsUnreadableOnes()
        {
            // 10 is greater than 9 as a number, though not as text. Equal versions are not upper.
            // An empty or non-numeric version gives null, which makes the result three-valued.
            Assert.True(InstallHelper.IsUpperVersion("1.0.10.0", "1.0.9.0"));
            Assert.False(InstallHelper.IsUpperVersion("1.0.0.0", "1.0.0.0"));
            Assert.Null(InstallHelper.IsUpperVersion("8.0.0", string.Empty));
            Assert.Null(InstallHelper.IsUpperVersion("v8", "7.0.0"));
        }

        [Fact]
        public void AesEncrypt_RoundTripsAndBadInputGivesNull()
        {
            // The ciphertext must differ from the input and decrypt back to it. Text that is not
            // valid Base64 gives null rather than an exception.
            string encrypted = CryptoUtility.AesEncrypt("Customer");

            Assert.NotEqual("Customer", encrypted);
            Assert.Equal("Customer", CryptoUtility.AesDecrypt(encrypted));
            Assert.Null(CryptoUtility.AesDecrypt("not base64!"));
        }

        [Theory]
        [InlineData("zh-TW", "zh-Hant")]
        [InlineData("zh-CN", "zh-Hans")]
        [InlineData("fr-CA", "fr")]
        [InlineData("ko-KR", "")]
        [InlineData("", "")]
        public void GetLanguageTagFromSupportedLanguageTag_FindsTheSupportedLanguage(string cultureName, string languageTag)
        {
            // new CultureInfo("") is the invariant culture, so the last case takes no loop pass.
            Assert.Equal(languageTag, WindowsInfoHelper.GetLanguageTagFromSupportedLanguageTag(new CultureInfo(cultureName)));
        }

        [Fact]
        public async Task CopyToAsync_CopiesWithProgressAndStopsWhenCancelled()
        {
            // 25 bytes with a buffer of 10 means reads of 10, 10 and 5. The final report of 25,
            // not 5, shows that progress carries the running total.
            var source = new MemoryStream(new byte[25]);
            var destination = new MemoryStream();
            long reported = 0;
            var progress = new SynchronousProgress(x => reported = x);

            Assert.True(await source.CopyToAsync(destination, 10, progress, CancellationToken.None));
            Assert.Equal(25, destination.Length);
            Assert.Equal(25, reported);

            source.Position = 0;
            // An already cancelled token makes the copy return false instead of throwing.
            Assert.False(await source.CopyToAsync(new MemoryStream(), 10, progress, new CancellationToken(true)));
        }

        /// <summary>
        /// Progress&lt;T&gt; posts its callback through the captured synchronization context or the
        /// thread pool, so it may run after the await. This class calls back at once, so "reported"
        /// is set before the assert.
        /// </summary>
        private class SynchronousProgress : IProgress<long>
        {
            private readonly Action<long> _report;

            public SynchronousProgress(Action<long> report)
            {
                _report = report;
            }

            public void Report(long value)
            {
                _report(value);
            }
        }
    }
}
