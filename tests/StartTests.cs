using System.IO;
using System.Linq;
using System.Xml;
using ShareServer.ServerLibrary;
using Xunit;

namespace ShareServer.Tests
{
	[Collection("Server")]
	public class StartTests
	{
		private readonly ShareFixture mFixture;

		public StartTests(ShareFixture fixture)
		{
			mFixture = fixture;
		}

		[Fact]
		public void HostServesARemoteClient()
		{
			mFixture.Write("projects/start.txt", "start");

			Assert.Contains("projects/start.txt", mFixture.Server.GetFileList("projects"));
		}

		[Fact]
		public void StartWritesDefaultServersAndLoadsTheirShares()
		{
			SharedFolder[] folders = mFixture.Configuration.GetSharedFolders();

			XmlDocument doc = new XmlDocument();
			// The fixture deletes this file before starting the host, so what is read here is the
			// set of defaults written at start.
			doc.Load(mFixture.ConfigPath("SharedServers.xml"));
			Assert.Equal("Localhost", doc.GetElementsByTagName("ServerName")[0].InnerText);
			Assert.Equal("False", doc.GetElementsByTagName("WinLogin")[0].InnerText);
			SharedFolder projects = folders.Single(folder => folder.AliasName == "projects");
			Assert.Equal(mFixture.ShareRoot("projects"), projects.FullPath);
		}

		[Fact]
		public void GetFileReloadsTheConfigurationForAnUnknownAlias()
		{
			// Adds a share the server has not yet loaded. GetFile on its alias is expected to
			// reload the configuration and return the four bytes of "late" rather than null.
			mFixture.WriteDocsServerData("projects", "archive", "later");
			mFixture.Write("later/late.txt", "late");

			Assert.Equal(4, mFixture.Server.GetFile("later/late.txt").Bytes.Length);

			// A share folder without a publish address is shared under its folder's name.
			mFixture.Write("unpublished/plain.txt", "plain");
			File.WriteAllText(mFixture.RealPath("Localhost.xml"), "<ProjectStoragePaths><ProjectStoragePath><StorageRootPath>"
				+ mFixture.ShareRoot("unpublished") + "</StorageRootPath></ProjectStoragePath></ProjectStoragePaths>");
			// Five is the byte length of "plain".
			Assert.Equal(5, mFixture.Server.GetFile("unpublished/plain.txt").Bytes.Length);
		}
	}
}
