using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in keeps one scene, one clock and one frame loop for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class TestSetup
	{
		/// <summary>
		/// Each test's game server takes a free port of its own.
		/// </summary>
		[ModuleInitializer]
		internal static void FreePorts()
		{
			GameServer.Port = 0;
		}
	}
}
