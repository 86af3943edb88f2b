/*
 * Runs every frame, also in edit mode. Once all three fields are set, it copies the reflection
 * probe's texture into the material texture property with the given name.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UpdateMaterialFromReflectionProbe : MonoBehaviour
{
    public ReflectionProbe Probe;
    public Material Material;
    public string VaribleName;

    void Update()
    {
        if (Probe != null && Material != null && VaribleName.Length > 0)
        {
            Material.SetTexture(VaribleName, Probe.texture);
        }
    }
}
