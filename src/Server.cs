/*
 * Serves file operations on shared folders, each addressed by a virtual path whose first segment
 * is a folder alias. The static constructor reads SharedServers.xml beside the executable,
 * creating a one-entry file if it is absent. It then calls LoadConfiguration, which connects to
 * each listed server, registers the storage folders it reports and reads the KeepFiles option.
 * Instance methods lowercase a path, look up its alias in the static folder dictionary, map it to
 * a real path through PathUtil and then act on the file system. All state is static, so every
 * instance, and ServerConfiguration, share the same folders and option.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using XLoggerWrapper;


namespace ShareServer.ServerLibrary 
{
	/// <summary>
	/// Derives from MarshalByRefObject, so remote callers get a proxy and each call runs in this
	/// process.
	/// </summary>
	public class Server : MarshalByRefObject 
	{
		private const string SharedServerConfig = "SharedServers.xml";
		private const string SharedServerElement = "SharedServer";

		private const string SharedFoldersConfig = "SharedFolders.xml";
		private const string SharedFolderElement = "SharedFolder";

		/// <summary>
		/// Keyed by lowercase alias. LoadConfiguration only adds to it, while ServerConfiguration
		/// adds and removes entries.
		/// </summary>
		private static SharedFolderDictionary mSharedFolders;
		private static SharedServerDictionary mSharedServers;
		/// <summary>
		/// When true, DeleteFile, and so PurgeDirectory, leave files in place.
		/// </summary>
		private static bool mKeepFiles;

		static Server() 
		{
			mSharedServers = new SharedServerDictionary();

			// The config file sits beside the host process's main module, not in the working
			// directory.
			string serverConfigPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), SharedServerConfig);
			XmlDocument doc = new XmlDocument();
			
			if (File.Exists(serverConfigPath))
			{
				doc.Load(serverConfigPath);
			}
			else
			{
				// A missing file is created with one SharedServer entry that uses explicit
				// credentials, then loaded like an existing one.
				using (XmlTextWriter writer = new XmlTextWriter(serverConfigPath, null))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartElement("SharedServers");
					writer.WriteAttributeString("xmlns", @"http://tempuri.org/SharedFolders.xsd");

					writer.WriteStartElement(SharedServerElement);
					writer.WriteStartElement("ServerName");
					writer.WriteString("Localhost");
					writer.WriteEndElement();
					writer.WriteStartElement("Username");
					writer.WriteString("dsAdmin");
					writer.WriteEndElement();
					writer.WriteStartElement("Password");
					writer.WriteString("CHANGE_ME");
					writer.WriteEndElement();
					writer.WriteStartElement("WinLogin");
					writer.WriteString("False");
					writer.WriteEndElement();

					writer.WriteEndElement();//SharedServer
					writer.WriteEndElement();//SharedServers
					writer.Close();
				}
				doc.Load(serverConfigPath);
			}

			foreach (XmlElement element in doc.GetElementsByTagName("SharedServers")) {
				foreach (XmlElement serverNode in element.GetElementsByTagName(SharedServerElement)) {
					XmlElement serverNameNode = serverNode["ServerName"];
					XmlElement usernameNode = serverNode["Username"];
					XmlElement passwordNode = serverNode["Password"];
					// Each SharedServer element needs a WinLogin child. Any value other than
					// "false", in any letter case, selects Windows login with no stored
					// credentials.
					string winLogin = serverNode["WinLogin"].InnerText.ToLower();

					if (winLogin == "false") {
						SharedServer server = new SharedServer(serverNameNode.InnerText, usernameNode.InnerText, passwordNode.InnerText);
						// SharedServerDictionary.Add ignores a name that is already present, so
						// the first entry for a server wins.
						mSharedServers.Add(server.ServerName, server);
					}
					else {
						SharedServer server = new SharedServer(serverNameNode.InnerText);
						mSharedServers.Add(server.ServerName, server);
					}
				}
			}

			mSharedFolders = new SharedFolderDictionary();
			// LoadConfiguration reads mSharedServers, so it must run after the loop above has
			// filled it.
			LoadConfiguration();
        }
        
        /// <summary>
        /// Can run again at any time, as GetFile does on an unknown alias. It never clears
        /// mSharedFolders, so a reload only adds aliases that are not yet present.
        /// </summary>
        public static void LoadConfiguration()
       { 
        		try
                {
                    // Each server is initialized and then asked for its folders, one server at a
                    // time. The three catch levels log and skip a bad folder, a failed folder
                    // query for one server, or a failure in the loop itself.
                    foreach (SharedServer server in mSharedServers.Values) {
                        // Init DocsServer_API server connection, via webservice
                        if (server.WinLogin == false) {
                                         DocsServer_API.API.InitServices(server.ServerName,
                                                            server.UserName, server.Password, 
                                                            false, 
                                                              (DocsServer_API.API.eNumServices.SOAPCOMMANagement | DocsServer_API.API.eNumServices.SOAPCOMMAPublisher), 
                                                            400);
                                    } else {
                                        DocsServer_API.API.InitServices(server.ServerName, "", "", 
                                                                true, 
                                                                    (DocsServer_API.API.eNumServices.SOAPCOMMANagement | DocsServer_API.API.eNumServices.SOAPCOMMAPublisher), 
                                                                400);
                                    }

                        // Query DocsServer_API for ProjectStoragePath objects - these are the "sharefolders"
                        try {
                            DocsServer_API.ManagementService.ProjectStoragePath[] objShareProjectsFolders = 
                                                                                            DocsServer_API.API.Manage_Get_Sharefolders();

                            // Loop through all "sharefolders", adding each to our mSharedFolders object
                            for (int lngLoopControl = 0; lngLoopControl < objShareProjectsFolders.Length; lngLoopControl++) {
                                DocsServer_API.ManagementService.ProjectStoragePath objStorageFolder = objShareProjectsFolders[lngLoopControl];
                                try {
                                    string discoveredProjectFolder = objStorageFolder.StorageRootPath;
                                    // The publish alias is the last '/' segment of PublishRootUri,
                                    // so ".../pub/docs" gives "docs". A null URI leaves the alias
                                    // null.
                                    string[] urlParts = objStorageFolder.PublishRootUri?.Split('/');
                                    string discoveredPublishProjectFolder = urlParts?[urlParts.Length - 1];
                                    // A folder without a storage path is logged by the inner catch
                                    // and skipped.
                                    if (discoveredProjectFolder == null) {
                                        throw new ApplicationException(SR.NullPathFound(SharedFoldersConfig));
                                    }

                                    if (discoveredPublishProjectFolder != null) {
                                        // Publish alias is also set, added for use with URLs
                                        SharedFolder publishedFolder = new SharedFolder(discoveredProjectFolder, discoveredPublishProjectFolder);
                                        // An alias that is already registered, whether from this
                                        // server, an earlier one or an earlier load, keeps its
                                        // first folder.
                                        if (mSharedFolders.Contains(publishedFolder.AliasName)) {
                                            continue;
                                        }
                                        mSharedFolders.Add(publishedFolder.AliasName, publishedFolder);
                                    } else {
                                        // Only ProjectStoragePath is set
                                        SharedFolder folder = new SharedFolder(discoveredProjectFolder);
                                        // Without a publish URI, the alias is the last backslash
                                        // segment of the storage path.
                                        if (mSharedFolders.Contains(folder.AliasName)) {
                                            continue;
                                        }
                                        mSharedFolders.Add(folder.AliasName, folder);
                                    }
                                } catch (Exception ex) {
                                    XLoggerMethods.WriteError(ex);
                                }
                            }
                        } catch (Exception ex) {
                            XLoggerMethods.WriteError(ex);
                        }
                    }
                } catch (Exception ex) {
                    XLoggerMethods.WriteError(ex);
                }

			// KeepFiles comes from SharedFolders.xml. If that file is absent, files are kept and
			// the rest of this method is skipped.
			string path = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), SharedFoldersConfig);
			if (!File.Exists(path)) {
				mKeepFiles = true;
				return;
			}

			XmlDocument document = new XmlDocument();
			document.Load(path);

			// When Options or KeepFiles is missing, mKeepFiles keeps its previous value, which is
			// false on the first load.
			if (document.DocumentElement["Options"] != null) {
				XmlElement optionsNode = document.DocumentElement["Options"];
				XmlElement keepFilesNode = optionsNode["KeepFiles"];
				if (keepFilesNode != null && keepFilesNode.InnerText != null) {
					// bool.Parse accepts only true or false, in any letter case. Other text throws
					// here, outside the try blocks, to the caller.
					mKeepFiles = bool.Parse(keepFilesNode.InnerText);
				}
			}
            }

		/// <summary>
		/// Returns virtual paths, such as docs/sub/a.txt, for the files directly in the directory;
		/// subdirectories are not listed. Throws ArgumentException on null or empty input and
		/// ApplicationException for an unknown alias or a missing directory.
		/// </summary>
		public string[] GetFileList(string directory)
		{
			if (string.IsNullOrEmpty(directory)) 
			{
				throw new ArgumentException(SR.NullOrEmptyParameterMessage);
			}
			directory = directory.ToLower();

            string alias = PathUtil.GetAlias(directory);
			if (!mSharedFolders.Contains(alias))
			{
				throw new ApplicationException(SR.AliasNotFound(alias));
			}
			else 
			{
				SharedFolder folder = mSharedFolders[alias];
				string realdir = PathUtil.GetRealPath(directory, folder);
				if (!Directory.Exists(realdir))
				{
					throw new ApplicationException(SR.DirectoryNotFoundMessage(realdir));
				}

				string[] filePaths = Directory.GetFiles(realdir);
				string[] virtualPaths = new string[filePaths.Length];
				for (int i=0; i<filePaths.Length; i++)
				{
					// GetVirtualPath swaps the folder's FullPath prefix for its alias, so the
					// results can be passed back to DeleteFile or GetFile.
					virtualPaths[i] = PathUtil.GetVirtualPath(filePaths[i], folder);
				}
				return virtualPaths;
			}
		}

		/// <summary>
		/// Writes the bytes to the mapped real path, creating parent directories and overwriting
		/// any existing file, and returns the byte count. When a hash is supplied and does not
		/// match the bytes, nothing is written and 0 is returned.
		/// </summary>
		public int PutFile(FileData InputFile)
		{
			int ret = 0;
			if (string.IsNullOrEmpty(InputFile.Path))
			{
				throw new ArgumentException(SR.NullOrEmptyParameterMessage);
			}
			string path = InputFile.Path.ToLower();

			string alias = PathUtil.GetAlias(path);
			if (!mSharedFolders.Contains(alias))
			{
				throw new ApplicationException(SR.AliasNotFound(alias));
			}

			string realpath = PathUtil.GetRealPath(path, mSharedFolders[alias]);
			// A null hash skips the check entirely.
			if (InputFile.Hash != null && !InputFile.Verify())
			{
				return ret;
			}

			// The parent directory is the real path up to its last backslash; CreateDirectory does
			// nothing if it already exists.
			Directory.CreateDirectory(realpath.Substring(0, realpath.LastIndexOf(@"\")));
			File.WriteAllBytes(realpath, InputFile.Bytes);
			ret = InputFile.Bytes.Length;
			return ret;
		}

        /// <summary>
        /// Unlike the other operations, every failure here, including a bad argument, an unknown
        /// alias or a missing file, is logged and returned as null instead of thrown. Validate is
        /// passed to FileData, which then stores a hash of the bytes.
        /// </summary>
        public FileData GetFile(string path, Boolean Validate = false) {
            try {
            if (string.IsNullOrEmpty(path)) {
                    throw new ArgumentException(SR.NullOrEmptyParameterMessage);
                }

                path = path.ToLower();

                string alias = PathUtil.GetAlias(path);
                
                if (alias == null) {
                    Server.LoadConfiguration();
                    alias = PathUtil.GetAlias(path);
                }

                // An unknown alias triggers one reload, so folders added on a server since startup
                // can be found before giving up.
                if (!mSharedFolders.Contains(alias)) {
                    // try to load configuration once more
                    Server.LoadConfiguration();
                    if (!mSharedFolders.Contains(alias)) {
                        throw new ApplicationException(SR.AliasNotFound(alias));
                    }
                }

                SharedFolder folder = mSharedFolders[alias];

                string realpath = PathUtil.GetRealPath(path, folder);
                if (!File.Exists(realpath)) {
                    throw new ApplicationException(SR.FileNotFoundMessage(realpath));
                }

                byte[] bytes;
                using (FileStream stream = File.OpenRead(realpath)) {
                    // The whole file is read into one buffer sized from the stream length.
                    bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, (int)stream.Length);
                }

                return new FileData(bytes, Validate);
            } catch (Exception ex) {
                XLoggerMethods.WriteError(ex);
                return null;
            }
        }

		/// <summary>
		/// Still throws for an unknown alias or a missing file when KeepFiles is set, so callers
		/// get the same errors either way; only the delete itself is skipped.
		/// </summary>
		public void DeleteFile(string path)
		{
			if (string.IsNullOrEmpty(path)) {
				throw new ArgumentException(SR.NullOrEmptyParameterMessage);
			}

			path = path.ToLower();
			string alias = PathUtil.GetAlias(path);
			if (!mSharedFolders.Contains(alias)) {
				throw new ApplicationException(SR.AliasNotFound(alias));
			}

			SharedFolder folder = mSharedFolders[alias];
			string realpath = PathUtil.GetRealPath(path, folder);
			if (!File.Exists(realpath)) {
				throw new ApplicationException(SR.FileNotFoundMessage(realpath));
			}
			
			if (!mKeepFiles) {
				File.Delete(realpath);
			}
		}

		/// <summary>
		/// Source and destination may use different aliases. Both are resolved and checked before
		/// anything changes.
		/// </summary>
		public void MoveFile(string oldFilePath, string newFilePath) 
		{
			if (string.IsNullOrEmpty(oldFilePath) || string.IsNullOrEmpty(newFilePath)) 
			{
				throw new ArgumentException(SR.NullOrEmptyParameterMessage);
			}

			oldFilePath = oldFilePath.ToLower();
			newFilePath = newFilePath.ToLower();

			string oldFileAlias = PathUtil.GetAlias(oldFilePath);
			string newFileAlias = PathUtil.GetAlias(newFilePath);

			if (!mSharedFolders.Contains(oldFileAlias)) 
			{
				throw new ApplicationException(SR.AliasNotFound(oldFileAlias));
			}
	
			if (!mSharedFolders.Contains(newFileAlias)) 
			{
				throw new ApplicationException(SR.AliasNotFound(newFileAlias));
			}

			SharedFolder oldFileFolder = mSharedFolders[oldFileAlias];
			SharedFolder newFileFolder = mSharedFolders[newFileAlias];
			
			string oldRealPath = PathUtil.GetRealPath(oldFilePath, oldFileFolder);
			string newRealPath = PathUtil.GetRealPath(newFilePath, newFileFolder);
			
			if (!File.Exists(oldRealPath)) 
			{
				throw new ApplicationException(SR.FileNotFoundMessage(oldRealPath));
			}

			// Creates the destination's parent directory if needed. Any failure is replaced by an
			// ApplicationException with a fixed message.
			int lastPathSepPos = newRealPath.LastIndexOf(@"\");
			string newFilePathRoot = newRealPath.Substring(0,lastPathSepPos);
			if (!Directory.Exists(newFilePathRoot)) 
			{
				try
				{
					Directory.CreateDirectory(newFilePathRoot);
				}
				catch (Exception)
				{
					throw new ApplicationException("Can't create directory.");
				}
			}

			// File.Move throws if the destination file already exists.
			File.Move(oldRealPath, newRealPath);
		}
		/// <summary>
		/// Resolves paths and creates directories the same way as MoveFile, but the source file
		/// stays in place.
		/// </summary>
		public void CopyFile(string oldFilePath, string newFilePath)
		{
			if (string.IsNullOrEmpty(oldFilePath) || string.IsNullOrEmpty(newFilePath))
			{
				throw new ArgumentException(SR.NullOrEmptyParameterMessage);
			}

			oldFilePath = oldFilePath.ToLower();
			newFilePath = newFilePath.ToLower();

			string oldFileAlias = PathUtil.GetAlias(oldFilePath);
			string newFileAlias = PathUtil.GetAlias(newFilePath);

			if (!mSharedFolders.Contains(oldFileAlias))
			{
				throw new ApplicationException(SR.AliasNotFound(oldFileAlias));
			}

			if (!mSharedFolders.Contains(newFileAlias))
			{
				throw new ApplicationException(SR.AliasNotFound(newFileAlias));
			}

			SharedFolder oldFileFolder = mSharedFolders[oldFileAlias];
			SharedFolder newFileFolder = mSharedFolders[newFileAlias];
			
			string oldRealPath = PathUtil.GetRealPath(oldFilePath, oldFileFolder);
			string newRealPath = PathUtil.GetRealPath(newFilePath, newFileFolder);
			
			if (!File.Exists(oldRealPath)) 
			{
				throw new ApplicationException(SR.FileNotFoundMessage(oldRealPath));
			}

			int lastPathSepPos = newRealPath.LastIndexOf(@"\");
			string newFilePathRoot = newRealPath.Substring(0,lastPathSepPos);
			if (!Directory.Exists(newFilePathRoot)) 
			{
				try
				{
					Directory.CreateDirectory(newFilePathRoot);
				}
				catch (Exception)
				{
					throw new ApplicationException("Can't create directory.");
				}
			}

			// The two-argument File.Copy does not overwrite, so an existing destination file
			// throws.
			File.Copy(oldRealPath, newRealPath);
		}

		/// <summary>
		/// Deletes only the files directly in the directory, through DeleteFile, so subdirectories
		/// stay and KeepFiles still applies. A failure partway through leaves the earlier files
		/// deleted.
		/// </summary>
		public void PurgeDirectory(string directory) 
		{
			if (string.IsNullOrEmpty(directory)) 
			{
				throw new ArgumentException(SR.NullOrEmptyParameterMessage);
			}
			directory = directory.ToLower();

			// GetFileList returns virtual paths, which is the form DeleteFile expects.
			string[] allFiles = GetFileList(directory);
			for (int i=0; i<allFiles.Length; i++) 
			{
				DeleteFile(allFiles[i]);
			}
		}

		/// <summary>
		/// Returns true when the mapped path is an existing file or directory. Any failure,
		/// including a null path or an unknown alias, is logged with the path, alias and real path
		/// and yields false.
		/// </summary>
		public bool PathExists(string path) 
		{
			// These placeholders appear in the log when the failure happens before the alias or
			// real path is resolved.
			string pathAlias = "Empty";
			string pathRealPath = "Empty";
			try
			{
				if (string.IsNullOrEmpty(path)) {
					throw new ArgumentException(SR.NullOrEmptyParameterMessage);
				}
				path = path.ToLower();

				pathAlias = PathUtil.GetAlias(path);
				if (!mSharedFolders.Contains(pathAlias))
				{
					throw new ApplicationException(SR.AliasNotFound(pathAlias));
				}

				SharedFolder folder = mSharedFolders[pathAlias];
				pathRealPath = PathUtil.GetRealPath(path, folder);
				if (!File.Exists(pathRealPath) && !Directory.Exists(pathRealPath))
				{
					throw new ApplicationException(SR.FileNotFoundMessage(pathRealPath));
				}
				else
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				XLoggerMethods.WriteError(string.Format("Path:{0} PathAlias:{1} RealPath:{2} Error:{3}", path, pathAlias, pathRealPath, ex.Message));
				return false;
			}
			
		}

		/// <summary>
		/// Exposes the shared folder dictionary to ServerConfiguration within this assembly.
		/// </summary>
		internal static SharedFolderDictionary SharedFolders 
		{
			get { return mSharedFolders; }
		}
        
        /// <summary>
        /// Overwrites SharedFolders.xml beside the executable with every current folder's alias and
        /// path, plus the KeepFiles option. LoadConfiguration reads back only the KeepFiles value
        /// from this file; folders come from the servers.
        /// </summary>
        public static void SaveConfiguration()
        {
			string configPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), SharedFoldersConfig);
			using (XmlTextWriter writer = new XmlTextWriter(configPath, null)) 
			{
				writer.Formatting = Formatting.Indented;
				writer.WriteStartElement( "SharedFolders");
				writer.WriteAttributeString( "xmlns", @"http://tempuri.org/SharedFolders.xsd");
					
				foreach (SharedFolder folder in mSharedFolders.Values) {
					writer.WriteStartElement(SharedFolderElement);
					writer.WriteStartElement( "Alias");
					writer.WriteString(folder.AliasName);
					writer.WriteEndElement();
					
					writer.WriteStartElement("FullPath");
					writer.WriteString(folder.FullPath);
					writer.WriteEndElement();
					
					writer.WriteEndElement();//SharedFolder
				}

				writer.WriteStartElement("Options");
				writer.WriteStartElement("KeepFiles");
				writer.WriteString(mKeepFiles.ToString());
				writer.WriteEndElement();
				writer.WriteEndElement();//Options

				writer.WriteEndElement();//SharedFolders
			}
		}
	}
}
