/*
 * Declares serializable mesh and material data for levels of detail, plus an internal record that
 * gathers per-level draw data with a list of transform matrices. The record's copy constructor
 * takes over every field of the other record.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rendering
{
	[System.Serializable]
	public class LODLevel
	{
		public Mesh      Mesh;
		public Material[] Materials;
	}

	[System.Serializable]
	public class MeshInfo
	{
		public GameObject     Prefab;
		public List<LODLevel> LodLevels;
		public int            MaxLODLevel = 1;

		public override string ToString()
		{
			// The doubled braces print literal braces, producing text such as
			// {MeshInfo:{Prefab:..., LodLevel:...}}.
			return string.Format("{{MeshInfo:{{Prefab:{0}, LodLevel:{1}}}}}", Prefab, LodLevels);
		}
	}

	internal class LODFoundLevel
	{
		public Mesh                     SubMesh;
		public Material                 Material;
		public Mesh                     BakedMesh;
		public List<Matrix4x4>          Transforms = new List<Matrix4x4>(100);
		public int                      LODLevel;
		public Rect                     LODRect;
		public int                      SubMeshIndex;

		public LODFoundLevel() {}

		public LODFoundLevel(LODFoundLevel other)
		{
			SubMesh = other.SubMesh;
			Material = other.Material;
			BakedMesh = other.BakedMesh;
			LODLevel = other.LODLevel;
			LODRect = other.LODRect;
			// Copies the other instance's list so that each object keeps its own transforms.
			Transforms = new List<Matrix4x4>(other.Transforms);
			SubMeshIndex = other.SubMeshIndex;
		}
	}
}
