using UnityEngine;

namespace cymerel
{
    /// <summary>
    /// The prefabs Field builds its cell pool from.
    /// </summary>
    public class Factory : ScriptableObject
    {
        public GameObject prefabCell;
    }
}
