// Stand-in for the TP mesh animation plugin: TPMeshTexture, a component with no behaviour here.
using UnityEngine;

public class TPMeshTexture : MonoBehaviour
{
}
