using UnityEngine;

/// <summary>
/// Stand-in for the interstitial ad service, which is not rebuilt: ShowNow logs that an ad would
/// show.
/// </summary>
public class GBNHZshow
{
	public static readonly GBNHZshow Instance = new GBNHZshow();

	public void ShowNow()
	{
		Debug.Log("Ad: an interstitial ad would show now");
	}
}

/// <summary>
/// Stand-in for the analytics service, which is not rebuilt: each event is logged with its value.
/// </summary>
public class LANRIDORFlurry
{
	public static readonly LANRIDORFlurry Instance = new LANRIDORFlurry();

	public void pSetEventKeyVal(string key, string value)
	{
		Debug.Log("Event " + key + ": " + value);
	}

	public void pSetEventStr(string name)
	{
		Debug.Log("Event " + name);
	}
}
