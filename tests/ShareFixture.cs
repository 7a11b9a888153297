using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Threading;
using ShareServer.ServerLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShareServer.Tests
{
	/// <summary>
	/// Starts the host once a process, on a free port, with the DocsServer_API stand-in answering from a
	/// temporary data file that names two shares, "projects" and "archive", in a temporary folder.
	/// </summary>
	public class ShareFixture : IDisposable
	{
		public readonly string ConfigFolder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
		public readonly string Root = Path.Combine(Path.GetTempPath(), "shareserver-" + Guid.NewGuid().ToString("N"));
		public readonly Server Server;
		public readonly ServerConfiguration Configuration;

		public ShareFixture()
		{
			File.Delete(ConfigPath("SharedServers.xml"));
			File.Delete(ConfigPath("SharedFolders.xml"));
			WriteDocsServerData("projects", "archive");
			Environment.SetEnvironmentVariable("DOCSSERVER_DATA", Root);

			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			Thread host = new Thread(() => Program.Main(new string[] { port.ToString() }));
			host.IsBackground = true;
			host.Start();
			SpinWait.SpinUntil(() => RemotingConfiguration.GetRegisteredWellKnownServiceTypes().Length == 2, 10000);

			Server = (Server)Activator.GetObject(typeof(Server), "tcp://localhost:" + port + "/Server");
			Configuration = (ServerConfiguration)Activator.GetObject(typeof(ServerConfiguration), "tcp://localhost:" + port + "/ServerConfiguration");
		}

		public string ConfigPath(string fileName)
		{
			return Path.Combine(ConfigFolder, fileName);
		}

		public string RealPath(string virtualPath)
		{
			return Path.Combine(Root, virtualPath);
		}

		/// <summary>Writes a file in a share, creating its folder.</summary>
		public void Write(string virtualPath, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(RealPath(virtualPath)));
			File.WriteAllText(RealPath(virtualPath), text);
		}

		/// <summary>The share's root as the server names it: lower-case, with backslashes.</summary>
		public string ShareRoot(string alias)
		{
			return Path.Combine(Root, alias).Replace('/', '\\');
		}

		/// <summary>Creates the shares and writes the stand-in's data file for the server Localhost.</summary>
		public void WriteDocsServerData(params string[] aliases)
		{
			string paths = "";
			foreach (string alias in aliases)
			{
				Directory.CreateDirectory(Path.Combine(Root, alias));
				paths += "<ProjectStoragePath><StorageRootPath>" + ShareRoot(alias) + "</StorageRootPath>"
					+ "<PublishRootUri>http://localhost/" + alias + "</PublishRootUri></ProjectStoragePath>";
			}
			File.WriteAllText(Path.Combine(Root, "Localhost.xml"), "<ProjectStoragePaths>" + paths + "</ProjectStoragePaths>");
		}

		public void Dispose()
		{
			File.Delete(ConfigPath("SharedServers.xml"));
			File.Delete(ConfigPath("SharedFolders.xml"));
			Directory.Delete(Root, true);
		}
	}

	[CollectionDefinition("Server")]
	public class ServerCollection : ICollectionFixture<ShareFixture>
	{
	}
}
