/*
 * Translates between virtual paths of the form alias/sub/file and real paths under a
 * SharedFolder's FullPath, lowercasing the input first. GetRealPath also rejects any result that
 * resolves outside the folder.
 */
using System;
using System.IO;

namespace ShareServer.ServerLibrary 
{
	/// <summary>
	/// Summary description for PathUtil.
	/// </summary>
	public class PathUtil
	{
		private const string RealPathSeparationChar = @"\";
		private const string VirtualPathSeparationChar = "/";

		private PathUtil()
		{
		}

		public static string GetAlias(string path) 
		{
			path = path.ToLower();
			// The alias is the first '/'-separated segment, so "Docs/Sub/a.txt" gives "docs".
			string firstLevel = path.Split('/')[0];
			return firstLevel;
		}

		public static string GetRealPath(string path, SharedFolder folder) 
		{
			path = path.ToLower();
			// With FullPath c:\share\docs and alias docs, "docs/sub/a.txt" keeps "/sub/a.txt"
			// after the alias and becomes c:\share\docs\sub\a.txt.
			string realPath = (folder.FullPath + path.Substring(folder.AliasName.Length)).Replace(VirtualPathSeparationChar, RealPathSeparationChar);
			if (!IsInsideFolder(realPath, folder.FullPath))
			{
				throw new ApplicationException(SR.FileNotFoundMessage(path));
			}
			return realPath;
		}

		private static bool IsInsideFolder(string realPath, string basePath)
		{
			// Both sides are resolved, which collapses ".." segments, and trailing separators are
			// trimmed. Adding the separator before StartsWith keeps c:\share\docs2 from matching
			// c:\share\docs.
			string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath).TrimEnd('\\', '/');
			string full = Path.GetFullPath(string.IsNullOrEmpty(realPath) ? "." : realPath).TrimEnd('\\', '/');
			return full.Equals(root, StringComparison.OrdinalIgnoreCase)
				|| full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		public static string GetVirtualPath(string path, SharedFolder folder) 
		{
			path = path.ToLower();
			return path.Replace(folder.FullPath, folder.AliasName).Replace(RealPathSeparationChar, VirtualPathSeparationChar);
		}
	}
}
