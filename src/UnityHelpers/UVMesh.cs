/*
 * Serializes two mesh references, a text asset and a frame name, with no behaviour of its own.
 */
using UnityEngine;

namespace UnityHelpers
{
    [ExecuteInEditMode]
    public class UVMesh : MonoBehaviour
    {
        public Mesh sourceMesh;
        public Mesh originalMesh;
        public TextAsset text;
        public string frame;
    }
}
