using UnityEngine;

namespace Rendering
{
	/// <summary>
	/// One baked prop for LODManager: its prefab, position relative to the manager's parent and
	/// the matrix it is drawn with.
	/// </summary>
	[System.Serializable]
	public class LODObjectData
	{
		public GameObject Prefab;
		public Vector3    LocalPosition;
		public Matrix4x4  LocalToWorldMatrix;
	}
}
