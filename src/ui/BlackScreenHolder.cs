/*
 * Stacks windows under this object with a half-transparent black image kept just beneath the
 * newest one. Up parents and records a window, and Update drops destroyed windows each frame. Both
 * call Arrange, which creates the image on first use and hides it while no window remains.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace cymerel.ui
{
    /// <summary>
    /// Dims the screen just behind the topmost window it holds, and hides once they are all gone.
    /// </summary>
    public class BlackScreenHolder : Singleton<BlackScreenHolder>
    {
        private readonly List<GameObject> windows = new List<GameObject>();
        private GameObject blackScreen;

        public void Up(GameObject window, bool up)
        {
            window.transform.SetParent(transform, false);
            windows.Add(window);
            Arrange();
        }

        private void Update()
        {
            if (windows.RemoveAll(w => w == null) > 0)
            {
                Arrange();
            }
        }

        private void Arrange()
        {
            if (blackScreen == null)
            {
                blackScreen = new GameObject("BlackScreen");
                blackScreen.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
                blackScreen.transform.SetParent(transform, false);
            }

            blackScreen.SetActive(windows.Count > 0);
            if (windows.Count > 0)
            {
                // Moving the image last and then the window last leaves the image second to last,
                // directly under the window.
                blackScreen.transform.SetAsLastSibling();
                windows[windows.Count - 1].transform.SetAsLastSibling();
            }
        }
    }
}
