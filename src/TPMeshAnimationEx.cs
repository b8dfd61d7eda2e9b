/*
 * Subclass of TPMeshAnimation that adds no members of its own.
 */
using UnityEngine;

public class TPMeshAnimationEx : TPMeshAnimation {
	
}
