/*
 * Hands out copies of one prefab, made as children of the pool's object, at most capacity of them.
 * TakeOut returns an active copy: a recycled one if any, else a new one while under capacity, else
 * the one taken out longest ago, deactivated and activated again so its OnDisable/OnEnable reset
 * it. Users that never give copies back (effects) rely on that reuse. Recycle deactivates a copy
 * and makes it free again; RecycleAll does so for every copy in use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CydaLin
{
	public class GameObjectPool : ScriptableComponent
	{
		public GameObject prefab;
		public int capacity = 8;

		readonly List<GameObject> _taken = new List<GameObject>();
		readonly Stack<GameObject> _free = new Stack<GameObject>();

		public GameObject TakeOut()
		{
			GameObject obj;
			if (_free.Count > 0)
			{
				obj = _free.Pop();
			}
			else if (_taken.Count < capacity)
			{
				obj = Instantiate(prefab, transform);
			}
			else
			{
				obj = _taken[0];
				_taken.RemoveAt(0);
				obj.SetActive(false);
			}
			_taken.Add(obj);
			obj.SetActive(true);
			return obj;
		}

		public static void Recycle(GameObject obj)
		{
			obj.transform.parent.GetComponent<GameObjectPool>().Free(obj);
		}

		public void RecycleAll()
		{
			while (_taken.Count > 0)
				Free(_taken[_taken.Count - 1]);
		}

		void Free(GameObject obj)
		{
			// A copy recycled twice (say by RecycleAll and then by its user) is freed once.
			if (_taken.Remove(obj))
			{
				obj.SetActive(false);
				_free.Push(obj);
			}
		}
	}
}
