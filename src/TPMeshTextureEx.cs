/*
 * Subclass of TPMeshTexture that adds no members of its own.
 */
using UnityEngine;

public class TPMeshTextureEx : TPMeshTexture {

}
