// Stands in for the Unimgpicker plug-in (Kakera; the phone's photo gallery, not rebuilt). Show copies
// the file the host chose to persistentDataPath under the output name and raises Completed with its
// path; with none chosen nothing happens.
using System;
using System.IO;
using UnityEngine;

namespace Kakera
{
    public class Unimgpicker : MonoBehaviour
    {
        /// <summary>The gallery's choice, set by the host's photo command.</summary>
        public static string Chosen;

        public event Action<string> Completed;

        public void Show(string title, string outputFileName, int maxSize)
        {
            Console.WriteLine("[Gallery] " + title);
            if (Chosen == null) return;
            var path = Path.Combine(Application.persistentDataPath, outputFileName + Path.GetExtension(Chosen));
            File.Copy(Chosen, path, true);
            Completed?.Invoke(path);
        }
    }
}
