using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A stack-based pool. Instances it creates carry a PooledObject that names this pool.
/// </summary>
public class SimpleObjectPool : MonoBehaviour
{
    public GameObject prefab;// to instantiate if pooled objects are running low
    private Stack<GameObject> inactiveInstances = new Stack<GameObject>();

    public GameObject GetObject()
    {
        GameObject spawnedGameObject;
        // if pool is running low, create new one.
        if (inactiveInstances.Count > 0)
        {
            spawnedGameObject = inactiveInstances.Pop();
        }
        else
        {
            spawnedGameObject = Instantiate(prefab);
            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }

        // Detached from the pool before activation so callers receive a root object.
        spawnedGameObject.transform.SetParent(null);
        spawnedGameObject.SetActive(true);
        return spawnedGameObject;
    }

    // return an object to the pool (reset objects before returning).
    public void ReturnObject(GameObject toReturn)
    {
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

        // If the object came from this pool, add it back to the pool and parent it to this object
        if (pooledObject != null && pooledObject.pool == this)
        {
            // Parented here and deactivated so idle instances sit under the pool until reused.
            toReturn.transform.SetParent(transform);
            toReturn.SetActive(false);
            inactiveInstances.Push(toReturn);
        }
        else
        {
            Debug.LogWarning(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            Destroy(toReturn);
        }
    }
}

public class PooledObject : MonoBehaviour
{
    public SimpleObjectPool pool;
}
