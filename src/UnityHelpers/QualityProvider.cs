using UnityEngine;
using System.Collections.Generic;

namespace UnityHelpers
{
    /// <summary>
    /// Base class for quality-based material assignment.
    /// Note that we have to use only one class for all game objects,
    /// because there are lots of helpers which can contain renderers and particle systems !!!
    /// and we have to set proper materials for this objects
    /// </summary>
    public abstract class QualityProvider : MonoBehaviour
    {
        public List<string> materials;
        public List<string> materialsLQ;

        public abstract Material[] GetAttachedMaterials();
        public abstract void DetachMaterials(Material defaultMaterial);

        protected abstract void AttachMaterialsLQ();
        protected abstract void AttachMaterialsHQ();

        void Start()
        {
            ProvideMaterialsWithProperQuality();
        }

        void ProvideMaterialsWithProperQuality()
        {
            // Reading instance creates the camera controller if none exists yet; a target scale
            // above the threshold selects full-quality materials.
            if (MonoSingleton<UICameraController>.instance.targetScale > QualityConfig.qualityDivisor * 0.25f)
            {
                AttachMaterialsHQ();
            }
            else
            {
                AttachMaterialsLQ();
            }
        }

        /// <summary>
        /// This method should be used when we have to rebuild materials window
        /// </summary>
        public void CleanMaterials()
        {
            // Clearing to null makes AddMaterial rebuild the lists from scratch, and attach calls
            // do nothing until then.
            materials = null;
            materialsLQ = null;
        }

        /// <summary>
        /// Add new heavyweight material
        /// </summary>
        public void AddMaterial(string resPath)
        {
            if (materials == null)
                materials = new List<string>();

            // Paths are deduplicated, so re-adding the same resource keeps the order and count
            // unchanged.
            if (materials.Contains(resPath) == false)
            {
                materials.Add(resPath);
            }
        }

        /// <summary>
        /// Due to all shiny surfaces on emitters are diffused (the reason of this process - light intensity),
        /// they have to have light-weight versions of shaders,
        /// which are assigned to them in prefabs. Thus, we have to use two material lists
        /// </summary>
        public void AddMaterialLQ(string resPath)
        {
            if (materialsLQ == null)
                materialsLQ = new List<string>();

            if (materialsLQ.Contains(resPath) == false)
            {
                materialsLQ.Add(resPath);
            }
        }

        /// <summary>
        /// Main entry point, that should be called after weapon skins are ready
        /// </summary>
        public void AttachMaterials()
        {
            // Attaches full-quality or low-quality materials depending on the screen scale.
            ProvideMaterialsWithProperQuality();
        }
    }
}
