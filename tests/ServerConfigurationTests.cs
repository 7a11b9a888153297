/*
 * Adds a folder through the remote configuration service under a mixed-case alias. Checks that it
 * is stored, served and written to SharedFolders.xml under the lower-case alias, and that removing
 * it by the mixed-case name stops it being served.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using ShareServer.ServerLibrary;
using Xunit;

namespace ShareServer.Tests
{
	[Collection("Server")]
	public class ServerConfigurationTests
	{
		private readonly ShareFixture mFixture;

		public ServerConfigurationTests(ShareFixture fixture)
		{
			mFixture = fixture;
		}

		[Fact]
		public void AddedFolderIsSavedServedAndRemovedWhateverTheAliasCase()
		{
			mFixture.Write("reports/march.txt", "march");
			// Starting with no configuration file shows the defaults written on save: KeepFiles
			// comes out True.
			File.Delete(mFixture.ConfigPath("SharedFolders.xml"));
			Server.LoadConfiguration();

			mFixture.Configuration.AddSharedFolder("Reports", mFixture.ShareRoot("reports"));

			Assert.Contains(mFixture.Configuration.GetSharedFolders(), folder => folder.AliasName == "reports");
			Assert.Equal(new string[] { "reports/march.txt" }, mFixture.Server.GetFileList("reports"));
			XmlDocument doc = new XmlDocument();
			doc.Load(mFixture.ConfigPath("SharedFolders.xml"));
			XmlElement saved = doc.GetElementsByTagName("SharedFolder").Cast<XmlElement>().Single(element => element["Alias"].InnerText == "reports");
			Assert.Equal(mFixture.ShareRoot("reports"), saved["FullPath"].InnerText);
			Assert.Equal("True", doc.GetElementsByTagName("KeepFiles")[0].InnerText);

			mFixture.Configuration.RemoveShareFolder("Reports");

			Assert.DoesNotContain(mFixture.Configuration.GetSharedFolders(), folder => folder.AliasName == "reports");
			// Once removed, the alias is unknown and GetFileList throws.
			Assert.Throws<ApplicationException>(() => mFixture.Server.GetFileList("reports"));
		}
	}
}
