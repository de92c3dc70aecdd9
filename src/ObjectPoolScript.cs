/*
 * Keeps prebuilt inactive copies of pooledObject and hands out the first free one: a destroyed
 * slot, which Unity's == null also matches, is refilled with a new inactive instance, otherwise
 * the first inactive entry is returned, and when none is free willGrow adds a new instance or null
 * is returned.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolScript : MonoBehaviour {

	public GameObject pooledObject;
	public int pooledAmount = 20;
	public List<GameObject> pooledObjects;

	public bool willGrow = true;

	// Use this for initialization
	void Start () {
		pooledObjects = new List<GameObject>();
		for (int i = 0; i < pooledAmount; i++) {
			GameObject obj = Instantiate(pooledObject);
			obj.SetActive(false);
			pooledObjects.Add(obj);
		}
	
	}

	public GameObject GetPooledObject()
	{
		for (int i = 0; i < pooledObjects.Count; i++) 
		{
			if(pooledObjects[i] == null)
			{
				GameObject obj = Instantiate (pooledObject);
				obj.SetActive (false);
				pooledObjects [i] = obj;
				return pooledObjects [i];
			}
			if (!pooledObjects[i].activeInHierarchy) {
				return pooledObjects[i];
			}
		}
		if (willGrow) {
			GameObject obj = Instantiate (pooledObject);
			pooledObjects.Add (obj);
			return obj;
		}
		return null;
	}
}
