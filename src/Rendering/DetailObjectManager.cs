/*
 * Replaces scene-placed DetailObject markers with pooled prefab copies that appear only near the
 * player. Start builds one spot list and one pool per prefab, records each marker's transform
 * under its PrefabIndex, destroys the markers and fills each pool with copies of the prefab. When
 * the player moves more than 0.001 units, each group places pool objects on the nearby spots and
 * deactivates the rest. Scene load and unload add and drop spots by scene name, and OnDisable
 * destroys the pools that OnEnable rebuilds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rendering
{
	public class DetailObject : MonoBehaviour
	{
		/// <summary>
		/// Index into Prefabs that selects both the spot list and the pool for this marker.
		/// </summary>
		public int PrefabIndex;
		public int MaxInstances = 100;
	}

	public class DetailObjectManager : MonoBehaviour
	{
		public GameObject Player;
		public List<GameObject> Prefabs;
		public float Distance = 15f;

		private List<List<DetailInfo>> _detailInfos;
		private List<List<GameObject>> _detailPools;
		private Vector3 _previousPlayerPosition;

		private void Start()
		{
			CreateDetailLists();
			AddDetailsToList();
			CreateDetailPools();

			_previousPlayerPosition = Player.transform.position;
		}

		private void OnEnable()
		{
			// Builds again the pools that OnDisable destroyed; the first time, Start builds them.
			if (_detailInfos != null && _detailPools == null)
			{
				_detailPools = Prefabs.Select(p => new List<GameObject>()).ToList();
				CreateDetailPools();
			}
		}

		private void OnDisable()
		{
			for (int i = 0; i < Prefabs.Count; i++)
			{
				for (int j = 0; j < _detailPools[i].Count; j++)
				{
					Destroy(_detailPools[i][j]);
				}
			}

			_detailPools = null;
		}

		private void CreateDetailPools()
		{
			for (int i = 0; i < Prefabs.Count; i++)
			{
				// Pool size is read from the prefab's own DetailObject, so every entry in Prefabs
				// needs that component.
				int amount = Prefabs[i].GetComponent<DetailObject>().MaxInstances;

				for (int j = 0; j < amount; j++)
				{
					GameObject o = Instantiate(Prefabs[i]);
					o.hideFlags = HideFlags.HideInHierarchy | HideFlags.NotEditable | HideFlags.DontSave;
					_detailPools[i].Add(o);
				}
			}
		}

		private void AddDetailsToList()
		{
			List<DetailObject> objs = FindObjectsOfType<DetailObject>().ToList();
			foreach (DetailObject obj in objs)
			{
				int id = obj.PrefabIndex;
				// Stores world position, rotation and lossy scale, which SetDetailToDetailInfo
				// writes as local values on the copies; because the copies are instantiated
				// without a parent, local and world match.
				DetailInfo info = new DetailInfo {Position = obj.transform.position, RotationAngles = obj.transform.eulerAngles, Scale = obj.transform.lossyScale, MaxInstances = obj.MaxInstances, Scene = obj.gameObject.scene.name};

				_detailInfos[id].Add(info);
			}

			foreach (DetailObject obj in objs)
			{
				Destroy(obj.gameObject);
			}
		}

		private void CreateDetailLists()
		{
			_detailInfos = new List<List<DetailInfo>>(Prefabs.Count);
			_detailPools = new List<List<GameObject>>(Prefabs.Count);

			for (int i = 0; i < Prefabs.Count; i++)
			{
				_detailInfos.Add(new List<DetailInfo>());
				_detailPools.Add(new List<GameObject>());
			}
		}

		private void Update()
		{
			// Groups refresh only after a move, so spots added by OnSceneLoaded show up once the
			// player next moves.
			if (Vector3.Distance(_previousPlayerPosition, Player.transform.position) > 0.001f)
			{
				_previousPlayerPosition = Player.transform.position;

				for (int i = 0; i < _detailInfos.Count; i++)
				{
					UpdateDetailGroup(i);
				}
			}
		}

		/// <summary>
		/// Fills pool slots in list order with spots within Distance and stops once the pool is
		/// full; for example, a pool of 100 with 3 nearby spots activates slots 0 to 2 and
		/// deactivates 3 to 99.
		/// </summary>
		private void UpdateDetailGroup(int index)
		{
			int totalId = 0;
			int amount = _detailPools[index].Count;

			for (int i = 0; i < _detailInfos[index].Count; i++)
			{
				DetailInfo info = _detailInfos[index][i];

				float dist = Vector3.Distance(info.Position, Player.transform.position);

				if (dist <= Distance)
				{
					SetDetailToDetailInfo(_detailPools[index][totalId], info);

					++totalId;

					if (totalId >= amount)
					{
						break;
					}
				}
			}

			if (totalId < amount)
			{
				for (int i = totalId; i < amount; i++)
				{
					_detailPools[index][i].SetActive(false);
				}
			}
		}

		private static void SetDetailToDetailInfo(GameObject detail, DetailInfo grassInfo)
		{
			detail.transform.localPosition = grassInfo.Position;
			detail.transform.localEulerAngles = grassInfo.RotationAngles;
			detail.transform.localScale = grassInfo.Scale;
			detail.SetActive(true);
		}

		public void OnSceneLoaded(string scene)
		{
			// Only markers belonging to the named scene are recorded and destroyed; markers in
			// other scenes are left in place.
			List<DetailObject> objs = FindObjectsOfType<DetailObject>().ToList();
			List<DetailObject> shouldDestroy = new List<DetailObject>();

			foreach (DetailObject obj in objs)
			{
				if (obj.gameObject.scene.name == scene)
				{
					int id = obj.PrefabIndex;
					DetailInfo info = new DetailInfo {Position = obj.transform.position, RotationAngles = obj.transform.eulerAngles, Scale = obj.transform.lossyScale, MaxInstances = obj.MaxInstances, Scene = obj.gameObject.scene.name};

					_detailInfos[id].Add(info);
					shouldDestroy.Add(obj);
				}
			}

			foreach (DetailObject detailObject in shouldDestroy)
			{
				Destroy(detailObject.gameObject);
			}
		}

		public void OnSceneUnloaded(string scene)
		{
			foreach (List<DetailInfo> list in _detailInfos)
			{
				// Iterates backwards so that RemoveAt does not shift entries that have not yet
				// been checked.
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (list[i].Scene == scene)
					{
						list.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Record for one spot; Scene holds the scene name that OnSceneUnloaded matches against.
		/// </summary>
		public struct DetailInfo
		{
			public Vector3 Position;
			public Vector3 RotationAngles;
			public Vector3 Scale;
			public int MaxInstances;
			public string Scene;
		}
	}
}
