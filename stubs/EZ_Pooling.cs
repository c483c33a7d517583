// Stand-in for the EZ Pooling plug-in (EZ_Pooling.EZ_PoolManager): reuses despawned instances of a
// prefab before instantiating new ones.
using System.Collections.Generic;
using UnityEngine;

namespace EZ_Pooling
{
    public static class EZ_PoolManager
    {
        static readonly Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();

        public static Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            if (!pools.TryGetValue(prefab, out var pool)) pools[prefab] = pool = new List<Transform>();
            pool.RemoveAll(t => !t);
            Transform spawned = pool.Find(t => !t.gameObject.activeSelf);
            if (spawned == null)
            {
                spawned = Object.Instantiate(prefab, position, rotation);
                pool.Add(spawned);
                return spawned;
            }
            spawned.position = position;
            spawned.rotation = rotation;
            spawned.gameObject.SetActive(true);
            return spawned;
        }

        public static void Despawn(Transform instance) => instance.gameObject.SetActive(false);
    }
}
