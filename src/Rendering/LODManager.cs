/*
 * Chooses mesh levels of detail for baked prop instances from the camera position. Update
 * recomputes the LOD rectangles only after the camera has moved more than a fixed distance, and
 * stores them in _lodLevels by level, then by rectangle. The list helpers use those rectangles in
 * sequence. BuildLodLevels makes one entry per rectangle, FillMeshes expands entries per prefab
 * submesh and material, AddPropToLOD appends instance matrices to matching entries, and
 * RemoveEmptyMeshRenderers drops entries left without matrices. All of them read _lodLevels, so it
 * must be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using UnityEngine;
using Util;
using Debug = UnityEngine.Debug;
using Rect = UnityEngine.Rect;

namespace Rendering
{
    [RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
    [ExecuteInEditMode]
    public class LODManager : MonoBehaviour
    {
        /// <summary>
        /// Camera movement, in world units, needed before the rectangles are recomputed.
        /// </summary>
        private const float LOD_UPDATE_DISTANCE = 10.0f;
        public float[] LodSwitchDistances;
        [HideInInspector]
        public List<MeshInfo> Prefabs;

        [HideInInspector]
        public List<LODObjectData> BakedObjects;

        private Vector3 _lastUpdatedPosition;
        /// <summary>
        /// Outer index is the LOD level, inner index a rectangle of that level. It stays null until
        /// UpdateLODs has run with at least one baked object.
        /// </summary>
        private Rect[][] _lodLevels;

        private void OnEnable()
        {
            // Starts a million units away on x, so the first distance check passes for any camera
            // nearer the origin than that.
            _lastUpdatedPosition = Vector3.right * 1000000.0f;
        }

        void Update()
        {
            Vector3 cameraPos = GetCameraPosition();
            // This is a 3D distance, so vertical movement counts too. Example: last recompute at
            // (0,0,0) with the camera now at (6,0,8) gives 10, which is not greater than 10, so
            // nothing is recomputed yet.
            if (Vector3.Distance(_lastUpdatedPosition, cameraPos) >
                GetCurrentLODUpdateDistance(ref cameraPos))
            {
                // Recorded before UpdateLODs, so it advances even when UpdateLODs returns early.
                _lastUpdatedPosition = cameraPos;
                UpdateLODs(ref cameraPos);
            }
        }

        /// <summary>
        /// Returns the fixed threshold whatever the camera position is.
        /// </summary>
        private static float GetCurrentLODUpdateDistance(ref Vector3 currentCameraPosition)
        {
            return LOD_UPDATE_DISTANCE;
        }

        private void UpdateLODs(ref Vector3 cameraPosition)
        {
            // With nothing baked the previous rectangles are kept, including null if none were
            // ever computed.
            if (BakedObjects == null || BakedObjects.Count == 0)
            {
                return;
            }

            _lodLevels = LODCalculator.GetLODs(cameraPosition, LodSwitchDistances);
        }

        /// <summary>
        /// Flattens _lodLevels into one entry per rectangle, tagged with its level. Example:
        /// [[a],[b,c]] gives (0,a), (1,b), (1,c).
        /// </summary>
        private List<LODFoundLevel> BuildLodLevels()
        {
            List<LODFoundLevel> lodReferences = new List<LODFoundLevel>();
            for (int i = 0; i < _lodLevels.GetLength(0); i++)
            {
                for (int j = 0; j < _lodLevels[i].Length; j++)
                {
                    lodReferences.Add(new LODFoundLevel { LODLevel = i, LODRect = _lodLevels[i][j] });
                }
            }
            return lodReferences;
        }

        /// <summary>
        /// Returns the mesh and materials for the prefab at the requested level. It returns a null
        /// pair when the prefab is not listed, has no levels, or the level exceeds MaxLODLevel.
        /// </summary>
        private KeyValuePair<Mesh, Material[]> GetMeshFromLOD(GameObject prefab, int LODLevel)
        {
            MeshInfo info = Prefabs.Find(p => p.Prefab == prefab);
            if (info != null && info.LodLevels.Count > 0 && info.MaxLODLevel >= LODLevel)
            {
                // Levels past the last defined one reuse the last. Example: with three defined
                // levels and MaxLODLevel 5, level 4 gives index 2 and level 6 gives the null pair.
                var lod = info.LodLevels[Math.Min(LODLevel, info.LodLevels.Count - 1)];
                return new KeyValuePair<Mesh, Material[]>(lod.Mesh, lod.Materials);
            }
            return new KeyValuePair<Mesh, Material[]>(null, null);
        }

        /// <summary>
        /// Applies the same level cap and clamp as GetMeshFromLOD, so AddPropToLOD finds an entry
        /// for any mesh that GetMeshFromLOD returns.
        /// </summary>
        private List<LODFoundLevel> FillMeshes(List<LODFoundLevel> lodReferences)
        {
            List<LODFoundLevel> newMeshReferences = new List<LODFoundLevel>();
            foreach (MeshInfo info in Prefabs)
            {
                for (int lodLevelIndex = 0; lodLevelIndex < info.LodLevels.Count; lodLevelIndex++)
                {
                    LODLevel lodLevel = info.LodLevels[lodLevelIndex];

                    foreach (LODFoundLevel lodReference in lodReferences)
                    {

                        // With two defined levels, references of level 1, 2 and 3 all map to index
                        // 1, as far as MaxLODLevel allows.
                        if (lodReference.LODLevel <= info.MaxLODLevel
                            && Math.Min(lodReference.LODLevel, info.LodLevels.Count - 1) == lodLevelIndex)
                        {

                            for (int subMeshIndex = 0; subMeshIndex < lodLevel.Mesh.subMeshCount; subMeshIndex++)
                            {

                                // Prefabs sharing a mesh and materials would add identical entries
                                // for the same rectangle; only one is kept.
                                if (newMeshReferences.Find(
                                                           p => p.Material == lodLevel.Materials[subMeshIndex]
                                                           && p.SubMesh == lodLevel.Mesh
                                                           && p.LODLevel == lodReference.LODLevel
                                                           && p.LODRect == lodReference.LODRect
                                                           && p.SubMeshIndex == subMeshIndex) ==
                                    null)
                                {
                                    newMeshReferences.Add(new LODFoundLevel(lodReference)
                                    {
                                        Material = lodLevel.Materials[subMeshIndex],
                                        SubMesh = lodLevel.Mesh,
                                        SubMeshIndex = subMeshIndex
                                    });
                                }
                            }
                        }
                    }
                }
            }
            return newMeshReferences;
        }

        private void AddPropToLOD(List<LODFoundLevel> meshReferences, Rect allRenderedRect)
        {
            for (int i = 0; i < BakedObjects.Count; i++)
            {
                LODObjectData bakedObjectData = BakedObjects[i];
                // The stored position is offset by the parent's position only, then reduced by
                // XZ() to the point tested against the rectangles.
                Vector2 objectXZ = (bakedObjectData.LocalPosition + this.transform.parent.position).XZ();

                if (!allRenderedRect.Contains(objectXZ))
                {
                    continue;
                }


                for (int j = 0; j < _lodLevels.GetLength(0); j++)
                {
                    for (int k = 0; k < _lodLevels[j].Length; k++)
                    {
                        Rect currentLOD = _lodLevels[j][k];

                        if (currentLOD.Contains(objectXZ))
                        {

                            KeyValuePair<Mesh, Material[]> meshInfo = GetMeshFromLOD(bakedObjectData.Prefab, j);
                            LODFoundLevel foundLevel;
                            if (meshInfo.Key == null)
                            {
                                // A prefab with no mesh at this level moves on to the next
                                // rectangle of the same level.
                                continue;
                            }
                            for (int subMeshIndex = 0; subMeshIndex < meshInfo.Key.subMeshCount; subMeshIndex++)
                            {

                                if (!(subMeshIndex < meshInfo.Value.Length))
                                {
                                    continue;
                                }
                                // Matches on rectangle rather than level, since each entry carries
                                // its own rectangle.
                                foundLevel = meshReferences.Find(p => p.SubMesh == meshInfo.Key
                                                                      && p.Material == meshInfo.Value[subMeshIndex]
                                                                      && p.LODRect == currentLOD
                                                                      && p.SubMeshIndex == subMeshIndex);

                                if (foundLevel != null)
                                {
                                    foundLevel.Transforms.Add(bakedObjectData.LocalToWorldMatrix);
                                }
                            }

                            // Leaves only the rectangle loop of this level; higher levels are
                            // still checked, so an instance inside rectangles of several levels is
                            // added at each of them.
                            break;
                        }
                    }
                }
            }
        }

        private static void RemoveEmptyMeshRenderers(List<LODFoundLevel> meshReferences)
        {
            meshReferences.RemoveAll(p => p.Transforms.Count < 1);
        }

        private Vector3 GetCameraPosition()
        {
            // A position of exactly zero from PlayerCamera makes it fall back to the main camera.
            Vector3 cameraPosition = PlayerCamera.GetCameraPosition();
            return cameraPosition != Vector3.zero ? cameraPosition : Camera.main.transform.position;
        }

        public void OnDrawGizmosSelected()
        {
            Color[] colors = new Color[]
                           { Color.red,
                             Color.yellow,
                             Color.magenta,
                             Color.green,
                             Color.cyan,
                             Color.gray,
                             Color.white,
                             Color.blue };

            // Only x and z are kept, so the boxes are drawn at height 0.
            Vector3 newPos = new Vector3(_lastUpdatedPosition.x, 0.0f, _lastUpdatedPosition.z);

            if (_lodLevels != null)
            {
                for (int i = 0; i < _lodLevels.Length; i++)
                {
                    // The level index picks the colour, so the eight colours cover levels 0 to 7.
                    Gizmos.color = colors[i];
                    Rect[] rects = _lodLevels[i];
                    for (int j = 0; j < rects.Length; j++)
                    {
                        // Half of Size3D is added to Position3D to centre each cube, and the drawn
                        // size is 98% so the outlines of touching rectangles stay apart.
                        Gizmos.DrawWireCube(rects[j].Position3D(newPos.y) + rects[j].Size3D(1) / 2f,
                                            rects[j].Size3D(1) * 0.98f);
                    }
                }
            }
        }
    }
}
