/*
 * Parses a fixed UI config document with XmlDocumentModel.ReadXmlWebInstallerInfo. It checks
 * packages, contents, localized texts with their fallback, download entries and file info, and
 * that a document lacking required attributes yields null.
 */
using System.Xml;
using RalmeDor.Models;
using RalmeDor.Models.Data;
using Xunit;

namespace RalmeDor.Tests
{
    public class XmlDocumentModelTests
    {
        /// <summary>
        /// The fixture covers the "other" language fallback, a literal \r\n in text, a blank
        /// module_name, isSelected written as "false" and as "False", and a category outside the
        /// known ones.
        /// </summary>
        private const string c_uiConfig = @"<?xml version=""1.0"" encoding=""utf-8""?>
<root>
  <package key=""current"">
    <ui_name><data language=""en"">RC+ 8.0</data><data language=""other"">RC+ 8.0 (other)</data></ui_name>
    <content category=""RC+"">
      <ui_name><data language=""ja"">RC+ 日本語</data><data language=""other"">RC+</data></ui_name>
      <ui_version><data language=""other"">8.0.0</data></ui_version>
      <ui_description><data language=""en"">Line1\r\nLine2</data></ui_description>
      <download module_name=""RCPlus_8.0.0.zip.001"" name_for_driver_update=""RCPlus_8_0_0_Part1"" />
      <download module_name=""RCPlus_8.0.0.zip.002"" name_for_driver_update=""RCPlus_8_0_0_Part2"" />
      <download module_name="" "" name_for_driver_update=""Blank"" />
      <file file_name=""RCPlus_8.0.0.zip"" installer_path=""Setup.exe"" hash_value=""abc"" />
    </content>
    <content category=""Firmware"" isSelected=""false"">
      <download module_name=""Firmware.bin"" name_for_driver_update=""Firmware_1_2"" />
    </content>
    <content category=""manual"" isSelected=""False"" />
  </package>
  <package key=""previous"">
    <content category=""TP4"" />
  </package>
</root>";

        [Fact]
        public void ReadXmlWebInstallerInfo_ReadsPackagesAndContents()
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(c_uiConfig);

            WebInstallerUIConfig config = new XmlDocumentModel().ReadXmlWebInstallerInfo(xmlDocument);

            // Packages come back in document order.
            Assert.Equal(new[] { "current", "previous" }, config.PackageList.ConvertAll(x => x.Key));
            Package package = config.PackageList[0];
            Assert.Equal("RC+ 8.0", package.UiText.GetName("en"));
            // There is no "de" entry, so the "other" text is used.
            Assert.Equal("RC+ 8.0 (other)", package.UiText.GetName("de"));
            Assert.Equal(3, package.ContentList.Count);

            Content rcPlus = package.ContentList[0];
            Assert.Equal(Content.Category.RCPlus, rcPlus.CategoryInfo);
            // Without an isSelected attribute, the content is selected.
            Assert.True(rcPlus.IsSelected);
            Assert.Equal("RC+ 日本語", rcPlus.UiText.GetName("ja"));
            Assert.Equal("RC+", rcPlus.UiText.GetName("fr"));
            Assert.Equal("8.0.0", rcPlus.UiText.GetVersion("ja"));
            // The literal backslash sequence \r\n in the text becomes Environment.NewLine.
            Assert.Equal("Line1" + System.Environment.NewLine + "Line2", rcPlus.UiText.GetDescription("en"));
            // With neither a "ja" nor an "other" entry, the result is the empty string.
            Assert.Equal(string.Empty, rcPlus.UiText.GetDescription("ja"));
            // The download entry with a blank module_name is left out.
            Assert.Equal(new[] { "RCPlus_8_0_0_Part1", "RCPlus_8_0_0_Part2" }, rcPlus.DownloadSourceList.ConvertAll(x => x.NameForDriverUpdate));
            Assert.Equal("RCPlus_8.0.0.zip.001", rcPlus.DownloadSourceList[0].ModuleName);
            Assert.Equal("RCPlus_8.0.0.zip", rcPlus.DownloadFileInfo.FileName);
            Assert.Equal("Setup.exe", rcPlus.DownloadFileInfo.InstallerPath);
            Assert.Equal("abc", rcPlus.DownloadFileInfo.HashValue);

            Assert.Equal(Content.Category.Firmware, package.ContentList[1].CategoryInfo);
            Assert.False(package.ContentList[1].IsSelected);
            // A content without a file element has a null DownloadFileInfo.
            Assert.Null(package.ContentList[1].DownloadFileInfo);
            // "manual" maps to Other, and "False" is read as false, so the case of the value does
            // not matter.
            Assert.Equal(Content.Category.Other, package.ContentList[2].CategoryInfo);
            Assert.False(package.ContentList[2].IsSelected);
            Assert.Equal(Content.Category.TP4, config.PackageList[1].ContentList[0].CategoryInfo);
        }

        [Fact]
        public void ReadXmlWebInstallerInfo_ReturnsNullForBrokenDocument()
        {
            var xmlDocument = new XmlDocument();
            // The package has no key and the content has no category, and the reader returns null
            // for this document.
            xmlDocument.LoadXml(@"<root><package><content /></package></root>");

            Assert.Null(new XmlDocumentModel().ReadXmlWebInstallerInfo(xmlDocument));
        }
    }
}
