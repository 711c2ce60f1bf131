using System.Collections.Generic;
using DefaultNamespace;
using UnityEngine;

namespace cymerel.Scriptable
{
	/// <summary>
	/// A fixed palette to map a picture onto.
	/// </summary>
	public class QuantizationPaletteAsset : ScriptableObject
	{
		public List<Color32> Colors = new List<Color32>();

		/// <summary>
		/// Reads the palette file that Field.Save writes.
		/// </summary>
		public void FromJson( string json )
		{
			Colors = WorkPalette.FromJson( json ).Rgba;
		}
	}
}
