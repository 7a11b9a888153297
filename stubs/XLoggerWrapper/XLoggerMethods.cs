// Stand-in for the outside XLoggerWrapper logging library, which no package registry serves:
// it writes each error to standard error.
using System;

namespace XLoggerWrapper
{
	public static class XLoggerMethods
	{
		public static void WriteError(Exception ex)
		{
			Console.Error.WriteLine(ex);
		}

		public static void WriteError(string message)
		{
			Console.Error.WriteLine(message);
		}
	}
}
