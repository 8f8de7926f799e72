/*
 * Command-line entry point. It registers the two scenes, then picks a run mode from the first
 * argument and returns that mode's exit code; a missing or unknown mode prints usage and returns
 * 1. Option and Flag read named arguments.
 */
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		RegisterScenes();
		switch(args.Length > 0 ? args[0] : "") {
		case "vs-ai": return MatchRun.VsAi(args);
		case "pass-and-play": return MatchRun.PassAndPlay(args);
		case "relay": return OnlineRun.Relay(args);
		case "online": return OnlineRun.Online(args);
		case "menu": return MenuRun.Menu(args);
		}
		Console.WriteLine("usage: vs-ai | pass-and-play | relay | online | menu [options]");
		return 1;
	}

	public static void RegisterScenes()
	{
		EngineHost.RegisterScene("Main", MainScene.Build);
		EngineHost.RegisterScene("Match", MatchScene.Build);
	}

	public static string Option(string[] args, string name, string fallback)
	{
		int i = Array.IndexOf(args, name);
		// A name given as the last argument has no value after it, so fallback is returned.
		return (i >= 0 && i + 1 < args.Length) ? args[i + 1] : fallback;
	}

	public static bool Flag(string[] args, string name)
	{
		return Array.IndexOf(args, name) >= 0;
	}
}
