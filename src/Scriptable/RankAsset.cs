using System.Collections.Generic;
using UnityEngine;

namespace cymerel.Scriptable
{
	/// <summary>
	/// One group of pictures in the main menu.
	/// </summary>
	public class RankAsset : ScriptableObject
	{
		public string id;
		public Sprite icon;
		public List<Texture2D> pictures = new List<Texture2D>();
	}
}
