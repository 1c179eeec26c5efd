using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of prefabs for reuse. Copies live under the scene's own transform, so they
/// go with the scene; a spawned copy is named as Instantiate names it, prefab name plus "(Clone)".
/// </summary>
public class ObjectPool
{
    private readonly Transform holder;
    private readonly Dictionary<Transform, Stack<Transform>> free = new Dictionary<Transform, Stack<Transform>>();
    private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
    private readonly HashSet<Transform> pooled = new HashSet<Transform>();

    public ObjectPool(Transform holder)
    {
        this.holder = holder;
    }

    /// <summary>
    /// Makes a pool for the prefab. The flag asks to keep the pool across scenes; pools here
    /// always belong to the scene.
    /// </summary>
    public void CreatePool(Transform prefab, bool persistent)
    {
        if (!free.ContainsKey(prefab))
        {
            free[prefab] = new Stack<Transform>();
        }
    }

    public void PrecreateInstances(Transform prefab, int count)
    {
        CreatePool(prefab, false);
        for (int i = 0; i < count; i++)
        {
            Transform instance = create(prefab);
            instance.gameObject.SetActive(false);
            free[prefab].Push(instance);
            pooled.Add(instance);
        }
    }

    public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
    {
        CreatePool(prefab, false);
        Stack<Transform> stack = free[prefab];
        Transform instance = null;
        while (instance == null && stack.Count > 0)
        {
            instance = stack.Pop();
            pooled.Remove(instance);
        }

        if (instance == null)
        {
            instance = create(prefab);
        }

        instance.position = position;
        instance.rotation = rotation;
        instance.gameObject.SetActive(true);
        return instance;
    }

    /// <summary>
    /// Hides the copy and keeps it for the next Spawn; an object the pool did not make is destroyed.
    /// </summary>
    public void Despawn(Transform instance)
    {
        Transform prefab;
        if (instance == null)
        {
            return;
        }

        if (!prefabOf.TryGetValue(instance, out prefab))
        {
            Object.Destroy(instance.gameObject);
            return;
        }

        if (pooled.Add(instance))
        {
            instance.gameObject.SetActive(false);
            free[prefab].Push(instance);
        }
    }

    private Transform create(Transform prefab)
    {
        Transform instance = (Transform)Object.Instantiate(prefab);
        instance.parent = holder;
        prefabOf[instance] = prefab;
        return instance;
    }
}
