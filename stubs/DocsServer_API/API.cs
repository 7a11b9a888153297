// Stand-in for the document server's client library (its SOAP management and publisher services),
// which can't be had here. The server it stands for is a data file: <ServerName>.xml in the folder
// named by the DOCSSERVER_DATA environment variable (the current folder when unset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DocsServer_API.ManagementService;

namespace DocsServer_API
{
	public static class API
	{
		[Flags]
		public enum eNumServices
		{
			SOAPCOMMANagement = 1,
			SOAPCOMMAPublisher = 2
		}

		private static string mServerName;

		public static void InitServices(string serverName, string userName, string password, bool winLogin, eNumServices services, int timeout)
		{
			mServerName = serverName;
		}

		public static ProjectStoragePath[] Manage_Get_Sharefolders()
		{
			string folder = Environment.GetEnvironmentVariable("DOCSSERVER_DATA");
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(string.IsNullOrEmpty(folder) ? "." : folder, mServerName + ".xml"));

			List<ProjectStoragePath> paths = new List<ProjectStoragePath>();
			foreach (XmlElement element in doc.GetElementsByTagName("ProjectStoragePath"))
			{
				ProjectStoragePath path = new ProjectStoragePath();
				path.StorageRootPath = element["StorageRootPath"].InnerText;
				path.PublishRootUri = element["PublishRootUri"]?.InnerText;
				paths.Add(path);
			}
			return paths.ToArray();
		}
	}
}
