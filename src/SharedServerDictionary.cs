/*
 * Typed wrapper over DictionaryBase that maps a server name to a SharedServer.
 */
using System;
using System.Collections;

namespace ShareServer.ServerLibrary 
{
	/// <summary>
	/// Dictionary collection of SharedServers
	/// </summary>
	public class SharedServerDictionary : DictionaryBase
	{
		public SharedServer this[string key]
		{
			get { return (SharedServer)Dictionary[key]; }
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

		public void Add(string key, SharedServer value)
		{
            // A duplicate key is silently ignored rather than throwing, so the first value added
            // for a name stays.
            if (!Contains(key)) {
                Dictionary.Add(key, value);
            }
		}

		public bool Contains(string key)
		{
			return Dictionary.Contains(key);
		}	

		public void Remove(string key)
		{
			Dictionary.Remove(key);
		}	
	}
}
