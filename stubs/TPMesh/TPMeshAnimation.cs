// Stand-in for the TP mesh animation plugin: TPMeshAnimation, a component with no behaviour here.
using UnityEngine;

public class TPMeshAnimation : MonoBehaviour
{
}
