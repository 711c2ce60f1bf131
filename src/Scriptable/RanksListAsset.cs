/*
 * The ordered list of picture groups handed to the main menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace cymerel.Scriptable
{
	public class RanksListAsset : ScriptableObject
	{
		public List<RankAsset> ranks = new List<RankAsset>();
	}
}
