/*
 * Lets a remote caller list, add and remove shared folders in Server's static dictionary. Adding
 * and removing immediately rewrite SharedFolders.xml through SaveConfiguration.
 */
using System;
using System.Collections;

namespace ShareServer.ServerLibrary 
{
	public class ServerConfiguration : MarshalByRefObject 
	{
		public SharedFolder[] GetSharedFolders() 
		{
			ArrayList sharefoldersList = new ArrayList();
			foreach (SharedFolder folder in Server.SharedFolders.Values) 
			{
				sharefoldersList.Add(folder);
			}
			return (SharedFolder[]) sharefoldersList.ToArray(typeof(SharedFolder));
		}

		public void AddSharedFolder(string aliasName, string fullPath) 
		{
			SharedFolder folder = new SharedFolder(fullPath, aliasName);
			// The key is the lowercased alias. A duplicate alias throws ArgumentException before
			// anything is saved.
			Server.SharedFolders.Add(folder.AliasName, folder);
			Server.SaveConfiguration();
		}
		public void RemoveShareFolder(string aliasName) 
		{
			Server.SharedFolders.Remove(aliasName.ToLower());
			Server.SaveConfiguration();
		}
	}
}
