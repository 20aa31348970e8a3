using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does and drives it with the host's typed commands.</summary>
public static class Harness
{
	public static string NewSave()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>A fresh start (Boot scene) with the save in saveDir, or in a new folder.</summary>
	public static string Boot(string saveDir = null)
	{
		saveDir = saveDir ?? NewSave();
		Program.Boot(saveDir);
		return saveDir;
	}

	public static void Do(params string[] commands)
	{
		foreach (string c in commands)
			Program.Execute(c);
	}

	/// <summary>What `show` prints.</summary>
	public static string Screen()
	{
		StringWriter w = new StringWriter();
		Program.Show(w);
		return w.ToString();
	}
}
