/*
 * Hands its own game object to BlackScreenHolder as soon as it starts.
 */
using cymerel.ui;
using UnityEngine;

public class WorkInProgressGearUI : cymerel.Singleton<WorkInProgressGearUI>
{
    void Start()
    {
        BlackScreenHolder.Instance.Up(gameObject, true);
    }

    void Update()
    {

    }
}
