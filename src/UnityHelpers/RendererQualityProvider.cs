/*
 * Renderer version of QualityProvider. It loads each stored resource path in list order and
 * assigns the results to the renderer's material slots as one array. The high- or low-quality list
 * is chosen by the base class, and an empty or null list leaves the materials unchanged.
 */
using UnityEngine;

namespace UnityHelpers
{
/// <summary>
/// Class responsible for different material application to object depending on quality ( refers to UICameraController class )
/// and sets right material to target object
/// </summary>
[RequireComponent(typeof(Renderer))]
public class RendererQualityProvider : QualityProvider
{
    public override Material[] GetAttachedMaterials()
    {
        return GetComponent<Renderer>().sharedMaterials;
    }

    public override void DetachMaterials(Material defaultMaterial)
    {
        if (GetComponent<Renderer>().sharedMaterials.Length > 0)
        {
            // The default material is set only after both lists have been filled; otherwise an
            // error is logged and the renderer is left unchanged.
            if (materialsLQ != null && materials != null && materialsLQ.Count > 0 && materials.Count > 0)
            {
                GetComponent<Renderer>().sharedMaterial = defaultMaterial;
            }
            else
            {
                DDebug.LogError("You can not call DetachMaterials before build LQ materials!", LogTags.Sys);
            }
        }
    }

    protected  override void AttachMaterialsLQ()
    {
        if (materialsLQ != null && materialsLQ.Count > 0)
        {
            Renderer r = GetComponent<Renderer>();
            var newMaterials = new Material[materialsLQ.Count];
            for (int i = 0; i < materialsLQ.Count; i++)
            {
                // Resources.Load returns null for a missing path, and the cast gives null for a
                // non-material asset, so such a slot ends up empty.
                newMaterials[i] = Resources.Load(materialsLQ[i]) as Material;
            }
            // The whole array is assigned at once, so list position i becomes material slot i.
            r.sharedMaterials = newMaterials;
        }
    }

    protected override void AttachMaterialsHQ()
    {
        if (materials != null && materials.Count > 0)
        {
            Renderer r = GetComponent<Renderer>();
            var newMaterials = new Material[materials.Count];
            for (int i = 0; i < materials.Count; i++)
            {
                newMaterials[i] = Resources.Load(materials[i]) as Material;
            }
            r.sharedMaterials = newMaterials;
        }
    }    

}
}
