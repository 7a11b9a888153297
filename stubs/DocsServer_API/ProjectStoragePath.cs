// Part of the stand-in for the document server's client library: one share folder of the server.
namespace DocsServer_API.ManagementService
{
	public class ProjectStoragePath
	{
		private string mStorageRootPath;
		private string mPublishRootUri;

		public string StorageRootPath
		{
			get { return mStorageRootPath; }
			set { mStorageRootPath = value; }
		}

		public string PublishRootUri
		{
			get { return mPublishRootUri; }
			set { mPublishRootUri = value; }
		}
	}
}
