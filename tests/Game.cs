using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene through the host with empty PlayerPrefs and a fixed seed, and keeps what it logs.
/// </summary>
public abstract class Game
{
	readonly StringWriter log = new StringWriter();

	protected void Open(string scene, params string[] prefs)
	{
		PlayerPrefs.UseFile(null);
		foreach (string[] kv in prefs.Select(p => p.Split('='))) PlayerPrefs.SetInt(kv[0], int.Parse(kv[1]));
		UnityEngine.Random.InitState(1);
		Time.timeScale = 1;
		Time.frameCount = 0;
		Engine.errors.Clear();
		Console.SetOut(log);
		Host.Open(scene);
	}

	protected string Log { get { return log.ToString(); } }

	protected void Run(params string[] lines)
	{
		foreach (string line in lines) Host.Run(line);
		Assert.Empty(Engine.errors);
	}

	/// <summary>Runs until an animal of that name spawns; others are sent past 200 units, which frees their slots.</summary>
	protected BotController Spawn(string name)
	{
		for (int i = 0; i < 300 && Find(name) == null; i++)
		{
			foreach (GameObject other in Plc.dinos.Where(d => d != null && d.name != name && !d.GetComponent<BotController>().isBro).ToArray())
				other.transform.position = Find("Player").transform.position + new Vector3(0, 0, 300);
			Run("wait 1");
		}
		return Get<BotController>(name);
	}

	protected static GameObject Find(string name) { return Host.Named(name); }
	protected static T Get<T>(string name) { return Find(name).GetComponent<T>(); }
	protected static string TextOf(string name) { return Get<Text>(name).text; }
	protected static GameManager Gm { get { return Get<GameManager>("GameManager"); } }
	protected static PlayerController Plc { get { return Get<PlayerController>("GameManager"); } }
}
