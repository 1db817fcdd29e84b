// Stand-in for Unity's UI (UnityEngine.UI): the members the game's scripts call. Nothing is drawn;
// the host's `screen` command prints these.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Color color = Color.white;
		public Sprite sprite;
		public float fillAmount = 1;
	}
}
