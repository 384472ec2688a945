/*
 * Keeps a fixed pool of slime objects, made in Awake and parked far below the scene, and reuses
 * them in round-robin order to mark points. The most recently placed one is recorded, so a saved
 * state can put it back and placement resumes from the object after it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SlimeManager : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake; SlugMovement reaches the pool only through it.
	/// </summary>
	public static SlimeManager Instance;
	public GameObject slimePrefab;
	public int initCount = 100;
	List<GameObject> pool = new List<GameObject>();
	int nextObject;
	
	[Serializable]
	public struct SlimeData {
		public int i;
		public Vector3 p;
		public Quaternion r;
	}
	
	SlimeData _lastSlime;
	
	public SlimeData lastSlime {
		get {
			return _lastSlime;
		}
		set {
			_lastSlime.i = value.i;
			_lastSlime.p = pool[value.i].transform.position = value.p;
			_lastSlime.r = pool[value.i].transform.rotation = value.r;
			// value.i must be a pool index; with initCount 100 and i = 99, placement resumes at
			// index 0.
			nextObject = (value.i + 1) % initCount;
		}
	}
	
	void Awake(){
		Instance = this;
		Vector3 pos = (-4000 * Vector3.up);
		for(int i = 0; i != initCount; i++)
			pool.Add(GameObject.Instantiate(slimePrefab, pos, Quaternion.identity, transform));
		_lastSlime.p = pos;
		_lastSlime.r = Quaternion.identity;
	}
	
	public void SlimeAt(Vector3 position, Vector3 normal){
		_lastSlime.i = nextObject;
		_lastSlime.p = pool[nextObject].transform.position = position;
		_lastSlime.r = pool[nextObject].transform.rotation = Quaternion.LookRotation(normal) * slimePrefab.transform.localRotation;
		nextObject = (nextObject + 1) % initCount;
	}
}
