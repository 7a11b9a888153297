/*
 * Typed wrapper over DictionaryBase that maps an alias to a SharedFolder. Unlike
 * SharedServerDictionary, Add throws ArgumentException on a duplicate key, so callers check
 * Contains first.
 */
using System;
using System.Collections;

namespace ShareServer.ServerLibrary 
{
	/// <summary>
	/// Dictionary collection of ShareFolders
	/// </summary>
	public class SharedFolderDictionary : DictionaryBase
	{
		public SharedFolder this[string key]
		{
			get { return (SharedFolder)Dictionary[key]; }
			set { Dictionary[key] = value; }
		}
		
		public ICollection Keys
		{
			get { return Dictionary.Keys; }
		}
		
		public ICollection Values
		{
			get { return Dictionary.Values; }
		}

		public void Add(string key, SharedFolder value)
		{
			Dictionary.Add(key, value);
		}

		public bool Contains(string key)
		{
			return Dictionary.Contains(key);
		}	

		public void Remove(string key)
		{
			// Removing a key that is not present does nothing.
			Dictionary.Remove(key);
		}	
	}
}
