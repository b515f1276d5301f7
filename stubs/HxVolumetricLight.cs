// Stand-in for the HxVolumetricLight asset's light component (the asset cannot be had here): draws nothing, keeps its intensity.
using UnityEngine;

public class HxVolumetricLight : MonoBehaviour
{
	public float Intensity = 1f;
}
