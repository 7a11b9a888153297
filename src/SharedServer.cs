/*
 * Holds one server's connection settings as read from SharedServers.xml. The one-argument
 * constructor selects Windows login and leaves the user name and password null; the three-argument
 * one stores explicit credentials.
 */
using System;

namespace ShareServer.ServerLibrary 
{
	[Serializable()]
	public class SharedServer
	{
		private string mServerName;
		private string mUserName;
		private string mPassword;
		private bool mWinLogin;

		public SharedServer(string ServerName) 
		{
			mServerName = ServerName;
			mWinLogin = true;
		}

		public SharedServer(string ServerName, string UserName, string Password)
		{
			mServerName = ServerName;
			mUserName = UserName;
			mPassword = Password;
			mWinLogin = false;
		}

		public string ServerName 
		{
			get { return mServerName; }
		}

		public string UserName 
		{
			get { return mUserName; }
		}

		public string Password 
		{
			get { return mPassword; }
		}
		
		public bool WinLogin
		{
			get { return mWinLogin; }
		}
	}
}
