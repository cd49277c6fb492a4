// Replaces the EZObjectPools package (not served by any registry here), written from its caller
// ObjectPooler.cs: a pool of inactive copies of a template, handed out while inactive.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        GameObject Template;
        bool AutoResize;
        public List<GameObject> ObjectList = new List<GameObject>();

        /// <summary>Makes a GameObject of that name holding the pool, with size inactive copies made at once.</summary>
        public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize, bool instantiateImmediate, bool shared)
        {
            EZObjectPool pool = new GameObject(name).AddComponent<EZObjectPool>();
            pool.Template = template;
            pool.AutoResize = autoResize;
            for (int i = 0; i < size; i++) pool.NewCopy();
            return pool;
        }

        GameObject NewCopy()
        {
            GameObject copy = Instantiate(Template);
            // As a copy of an active prefab would be: awake once, then put away inactive.
            copy.SetActive(true);
            copy.SetActive(false);
            copy.transform.SetParent(transform);
            ObjectList.Add(copy);
            return copy;
        }

        /// <summary>An inactive copy placed at that position and rotation; a new copy when all are in use
        /// and the pool may grow; false with null otherwise.</summary>
        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            obj = ObjectList.Find(o => !o.activeSelf);
            if (obj == null && AutoResize) obj = NewCopy();
            if (obj == null) return false;
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            return true;
        }
    }
}
