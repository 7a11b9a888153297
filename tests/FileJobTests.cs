/*
 * Drives the Server's file operations through the remoting proxy held by the shared fixture and
 * checks the results against real files under the fixture's temporary shares. Paths are virtual:
 * the first segment is a share alias and the rest lies inside that share. Several tests rewrite
 * SharedFolders.xml and call the static Server.LoadConfiguration. The fixture runs the host on a
 * thread of this same process, so that call acts where the remote singleton lives.
 */
using System;
using System.IO;
using System.Text;
using ShareServer.ServerLibrary;
using Xunit;

namespace ShareServer.Tests
{
	[Collection("Server")]
	public class FileJobTests
	{
		private readonly ShareFixture mFixture;

		public FileJobTests(ShareFixture fixture)
		{
			mFixture = fixture;
		}

		/// <summary>
		/// Replaces the whole configuration file with one holding only the KeepFiles option, which
		/// drops any folders saved there, then reloads it. Concatenating the bool writes True or
		/// False.
		/// </summary>
		private void SetKeepFiles(bool keepFiles)
		{
			File.WriteAllText(mFixture.ConfigPath("SharedFolders.xml"),
				"<SharedFolders><Options><KeepFiles>" + keepFiles + "</KeepFiles></Options></SharedFolders>");
			Server.LoadConfiguration();
		}

		[Fact]
		public void GetFileListGivesVirtualPathsOfTheFilesOnly()
		{
			mFixture.Write("projects/list/a.txt", "a");
			mFixture.Write("projects/list/b.txt", "b");
			mFixture.Write("projects/list/inner/c.txt", "c");

			// The file in the inner folder is not listed. Array.Sort is there because the
			// assertion needs a fixed order.
			string[] paths = mFixture.Server.GetFileList("projects/list");

			Array.Sort(paths);
			Assert.Equal(new string[] { "projects/list/a.txt", "projects/list/b.txt" }, paths);
		}

		[Fact]
		public void GetFileReturnsVerifiedBytesOrNullWhenMissing()
		{
			mFixture.Write("projects/old-projects.txt", "contents");

			// With true, the returned data carries a hash that Verify checks against the bytes; a
			// missing file gives null, not an exception.
			FileData data = mFixture.Server.GetFile("projects/old-projects.txt", true);

			Assert.Equal("contents", Encoding.UTF8.GetString(data.Bytes));
			Assert.NotNull(data.Hash);
			Assert.True(data.Verify());
			Assert.Null(mFixture.Server.GetFile("projects/missing.txt", true));
		}

		[Fact]
		public void PutFileWritesVerifiedBytesAndRefusesABadHash()
		{
			FileData data = new FileData(Encoding.UTF8.GetBytes("new"), true);
			data.Path = "projects/put/new.txt";
			// The hash is taken over "bad" and the bytes are swapped afterwards, so this payload
			// no longer matches its hash.
			FileData bad = new FileData(Encoding.UTF8.GetBytes("bad"), true);
			bad.Bytes = Encoding.UTF8.GetBytes("changed");
			bad.Path = "projects/put/bad.txt";

			// A good put is expected to return 3, the byte count of "new". The bad one returns 0,
			// writes no file and creates no folder under projects/put.
			Assert.Equal(3, mFixture.Server.PutFile(data));
			Assert.Equal("new", Encoding.UTF8.GetString(mFixture.Server.GetFile("projects/put/new.txt").Bytes));
			Assert.Equal(0, mFixture.Server.PutFile(bad));
			Assert.False(File.Exists(mFixture.RealPath("projects/put/bad.txt")));
			Assert.Empty(Directory.GetDirectories(mFixture.RealPath("projects/put")));
		}

		[Fact]
		public void DeleteFileDeletesUnlessKeepFilesIsSet()
		{
			mFixture.Write("projects/delete.txt", "delete");

			// With no configuration file, and below with an Options element lacking KeepFiles,
			// deletion leaves the file; only KeepFiles False lets it go.
			File.Delete(mFixture.ConfigPath("SharedFolders.xml"));
			Server.LoadConfiguration();
			mFixture.Server.DeleteFile("projects/delete.txt");
			Assert.True(File.Exists(mFixture.RealPath("projects/delete.txt")));

			SetKeepFiles(true);
			File.WriteAllText(mFixture.ConfigPath("SharedFolders.xml"), "<SharedFolders><Options /></SharedFolders>");
			Server.LoadConfiguration();
			mFixture.Server.DeleteFile("projects/delete.txt");
			Assert.True(File.Exists(mFixture.RealPath("projects/delete.txt")));

			SetKeepFiles(false);
			mFixture.Server.DeleteFile("projects/delete.txt");
			Assert.False(File.Exists(mFixture.RealPath("projects/delete.txt")));
		}

		[Fact]
		public void MoveFileCreatesTheTargetFolder()
		{
			mFixture.Write("projects/move.txt", "move");

			mFixture.Server.MoveFile("projects/move.txt", "projects/moved/move.txt");

			Assert.False(File.Exists(mFixture.RealPath("projects/move.txt")));
			Assert.Equal("move", File.ReadAllText(mFixture.RealPath("projects/moved/move.txt")));
		}

		[Fact]
		public void CopyFileCopiesAcrossAliases()
		{
			mFixture.Write("projects/copy.txt", "copy");

			mFixture.Server.CopyFile("projects/copy.txt", "archive/copies/copy.txt");

			Assert.True(File.Exists(mFixture.RealPath("projects/copy.txt")));
			Assert.Equal("copy", File.ReadAllText(mFixture.RealPath("archive/copies/copy.txt")));
		}

		[Fact]
		public void PurgeDirectoryDeletesEveryListedFile()
		{
			mFixture.Write("archive/purge/a.txt", "a");
			mFixture.Write("archive/purge/b.txt", "b");
			SetKeepFiles(false);

			// KeepFiles must be False first or the files stay; the purged folder itself remains,
			// as GetFiles on it still succeeds.
			mFixture.Server.PurgeDirectory("archive/purge");

			Assert.Empty(Directory.GetFiles(mFixture.RealPath("archive/purge")));
		}

		[Fact]
		public void PathExistsOnlyForFilesAndFoldersInsideAShare()
		{
			mFixture.Write("projects/exists/here.txt", "here");
			mFixture.Write("outside.txt", "outside");

			Assert.True(mFixture.Server.PathExists("projects/exists/here.txt"));
			Assert.True(mFixture.Server.PathExists("projects/exists"));
			Assert.False(mFixture.Server.PathExists("projects/exists/missing.txt"));
			// The path climbs out of the share to a file that does exist, yet it is reported
			// missing.
			Assert.False(mFixture.Server.PathExists("projects/../outside.txt"));
		}

		[Fact]
		public void EmptyPathsAndUnknownAliasesAreRefused()
		{
			Server server = mFixture.Server;
			FileData data = new FileData(new byte[1], false);
			data.Path = "nowhere/file.txt";
			// MoveFile appears twice so that both its source and its target paths are checked.
			Action<string>[] calls = {
				path => server.GetFileList(path),
				path => server.DeleteFile(path),
				path => server.MoveFile(path, "projects/file.txt"),
				path => server.MoveFile("projects/file.txt", path),
				path => server.CopyFile(path, "projects/file.txt"),
				path => server.PurgeDirectory(path),
			};

			foreach (Action<string> call in calls)
			{
				Assert.Equal("A parameter is null or empty.", Assert.Throws<ArgumentException>(() => call("")).Message);
				Assert.Equal("Alias 'nowhere' was not found.", Assert.Throws<ApplicationException>(() => call("nowhere/file.txt")).Message);
			}
			// PutFile takes its alias from data.Path; GetFile and PathExists answer null or false
			// here instead of throwing.
			Assert.Equal("Alias 'nowhere' was not found.", Assert.Throws<ApplicationException>(() => server.PutFile(data)).Message);
			Assert.Null(server.GetFile("nowhere/file.txt"));
			Assert.False(server.PathExists("nowhere/file.txt"));
			Assert.False(server.PathExists(""));
		}
	}
}
