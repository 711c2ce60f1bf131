/*
 * Spawns a fresh copy of the assigned prefab and activates it each time the button on the same
 * object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace cymerel
{
    [RequireComponent(typeof(Button))]
    public class UICaller : MonoBehaviour
    {
        [SerializeField] private GameObject prefab;

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("Button click");
                var uiObj = Instantiate(prefab);
                uiObj.SetActive(true);
            });
        }
    }
}
