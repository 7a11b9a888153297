/*
 * Pairs a real folder path with the alias that begins virtual paths. Both are stored lowercased,
 * so dictionary lookups and PathUtil's prefix replacement match lowercased input.
 */
using System;

namespace ShareServer.ServerLibrary 
{
	/// <summary>
	/// Summary description for SharedFolder.
	/// </summary>
	[Serializable()]
	public class SharedFolder
	{
		private string mAliasName;
		private string mFullPath;

		private const string PathSeparationChar = @"\";

		public SharedFolder(string fullPath) 
		{
			fullPath = fullPath.ToLower();
		
			mFullPath = fullPath;
			// The alias defaults to the last backslash segment, so c:\share\docs gives docs. A
			// path with no backslash becomes its own alias.
			mAliasName = fullPath.Substring(fullPath.LastIndexOf(PathSeparationChar) + 1);
		}

		public SharedFolder(string fullPath, string aliasName)
		{
			fullPath = fullPath.ToLower();
			aliasName = aliasName.ToLower();
			
			mFullPath = fullPath;
			mAliasName = aliasName;
		}

		public string AliasName 
		{
			get { return mAliasName; }
		}

		public string FullPath 
		{
			get { return mFullPath; }
		}
	}
}
