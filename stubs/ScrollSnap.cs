// Stands in for the ScrollSnap UI extension (outside code): the page a drag is released on is raised
// through onRelease; the host's snap command releases it.
using UnityEngine;
using UnityEngine.Events;

public class ScrollSnap : MonoBehaviour
{
    public UnityEvent<int> onRelease = new UnityEvent<int>();
}
