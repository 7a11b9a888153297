/*
 * Carries a file's bytes, an optional SHA-1 hash and a virtual path between client and server, and
 * is marked Serializable so it is passed by value. A sender can store a hash. Server.PutFile then
 * calls Verify, which recomputes the hash over the bytes and compares the two byte by byte.
 */
using System;
using System.Security.Cryptography;

namespace ShareServer.ServerLibrary 
{
	[Serializable()]
	public class FileData
	{
		private byte[] mBytes;
		private byte[] mHash;
		private int mImageID;
		private string mPath;

		public FileData() {}

		public FileData(byte[] bytes, bool validate)
		{
			mBytes = bytes;

			if (validate)
			{
				mHash = ComputeHash(bytes);
				if (!Verify())
				{
					mBytes = null;
				}
			}
		}

		public byte[] Bytes
		{
			get { return mBytes; }
			set { mBytes = value; }
		}

		public byte[] Hash
		{
			get { return mHash; }
			set { mHash = value; }
		}

		public string Path
		{
			get { return mPath; }
			set { mPath = value; }
		}

		public bool Verify()
		{
			return EqualArrays(mHash, ComputeHash(mBytes));
		}

		/// <summary>
		/// Both null counts as equal; one null, or a difference in length, counts as unequal.
		/// </summary>
		public bool EqualArrays(byte[] first, byte[] second)
		{
			if (first == null)
				return second == null;

			if (second == null)
				return false;

			if (first.Length != second.Length)
				return false;

			for (int i=0; i<second.Length; i++)
			{
				if (first[i] != second[i])
					return false;
			}
			return true;
		}

		public byte[] ComputeHash(byte[] input)
		{
			SHA1Managed sha1 = new SHA1Managed();
			return sha1.ComputeHash(input);
		}
	}
}
