using UnityEngine;

namespace cymerel.Scriptable
{
	/// <summary>
	/// A picture to stitch: its texture, colour count, save name, and whether it is locked or a
	/// saved work in progress.
	/// </summary>
	public class PictureAsset : ScriptableObject
	{
		public Texture2D picture;
		public int colors;
		public string filename;
		public int overrideWidth;
		public bool needSubscription;
		public QuantizationPaletteAsset paletteAsset;
		public bool wip;
	}
}
