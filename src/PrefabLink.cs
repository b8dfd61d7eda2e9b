/*
 * Only stores a prefab and a mesh reference; no behaviour.
 */
using UnityEngine;

public class PrefabLink : MonoBehaviour
{
	public GameObject prefab;

	public Mesh mesh;
}
