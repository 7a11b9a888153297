/*
 * Exposes the Server and ServerConfiguration types over .NET Remoting as singletons on one TCP
 * channel, then parks the main thread forever so the process keeps serving.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using ShareServer.ServerLibrary;

namespace ShareServer
{
	public class Program
	{
		public static void Main(string[] args)
		{
			// int.Parse throws on a non-numeric first argument; with no argument the port is 8085.
			int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
			ChannelServices.RegisterChannel(new TcpChannel(port), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(Server), "Server", WellKnownObjectMode.Singleton);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServerConfiguration), "ServerConfiguration", WellKnownObjectMode.Singleton);
			Console.WriteLine("ShareServer listening on tcp://localhost:{0}/Server and /ServerConfiguration", port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
