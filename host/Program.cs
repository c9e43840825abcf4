// The engine's part for the program: loads the boot scene and runs the frame loop, the log on the console.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		/// <summary>
		/// host [seconds] [--development] [--api http://127.0.0.1:8080/]; GAME_API_ROOT also sets the
		/// api root. Without one, the game server's stand-in answers on this machine.
		/// </summary>
		public static int Main(string[] args)
		{
			float seconds = 30f;
			string api = Environment.GetEnvironmentVariable("GAME_API_ROOT");
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--api" && i + 1 < args.Length) api = args[++i];
				else if (args[i] == "--development") UnityEngine.Debug.isDebugBuild = true;
				else seconds = float.Parse(args[i], CultureInfo.InvariantCulture);
			}
			GameServer server = null;
			if (string.IsNullOrEmpty(api))
			{
				server = new GameServer();
				api = server.Root;
				Debug.Log("GameServer stand-in: " + api);
			}
			BootScene.ApiRoot = api;

			EngineLoop.RegisterScene(BootScene.Name, () => BootScene.Build());
			SceneManager.LoadScene(BootScene.Name);
			EngineLoop.Run(seconds, realtime: true);
			if (server != null) server.Dispose();
			return 0;
		}
	}
}
