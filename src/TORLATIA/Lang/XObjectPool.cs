/*
 * Keeps copies of one prefab, each given the pool's name and started inactive. ActivateObj hands
 * out the first inactive copy, or makes one more and keeps it when every copy is active.
 * Deactivate only hides an object, so a later ActivateObj can hand it out again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORLATIA.Lang
{
    /// <summary>
    /// Inactive copies of a prefab, made up front; one more is made when all are in use.
    /// </summary>
    public class XObjectPool
    {
        private GameObject prefab;
        private string name;
        private List<GameObject> objects = new List<GameObject>();

        public XObjectPool(GameObject prefab, int count, string name)
        {
            this.prefab = prefab;
            this.name = name;
            for (int i = 0; i < count; i++)
            {
                objects.Add(Make());
            }
        }

        private GameObject Make()
        {
            GameObject obj = Object.Instantiate(prefab);
            obj.name = name;
            obj.SetActive(false);
            return obj;
        }

        public GameObject ActivateObj()
        {
            // Any inactive copy counts as free, including one that other code has deactivated, not
            // only through Deactivate. With a starting count of 0, the first call makes the first
            // copy.
            GameObject obj = objects.Find(o => !o.activeSelf);
            if (obj == null)
            {
                obj = Make();
                objects.Add(obj);
            }
            obj.SetActive(true);
            return obj;
        }

        public void Deactivate(GameObject obj)
        {
            obj.SetActive(false);
        }
    }
}
