using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DefaultNamespace
{
    /// <summary>
    /// The colours of the picture being stitched, in palette order; saved as the work's .json.
    /// </summary>
    public class WorkPalette
    {
        public List<Color32> Rgba = new List<Color32>();

        public void Clear()
        {
            Rgba.Clear();
        }

        public void Add(Color32 color)
        {
            Rgba.Add(color);
        }

        public Color GetColor(int index)
        {
            return Rgba[index];
        }

        public static WorkPalette FromJson(string json)
        {
            return JsonConvert.DeserializeObject<WorkPalette>(json);
        }
    }

    public static class Serialize
    {
        public static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
