/*
 * Applies the inspector's ambient, fog and light colours to the scene's render settings at start,
 * and tints the first Light found.
 */
using UnityEngine;

public class BackGround : MonoBehaviour {
	
	public Color AmbientColor;
	public Color LightColor;
	public Color FogColor;
	public float FogDensity;
	// Use this for initialization
	void Start () {
		RenderSettings.ambientLight = AmbientColor;
		RenderSettings.fog = false;
		RenderSettings.fogColor = FogColor;
		RenderSettings.fogDensity = FogDensity;
		

		Light aLight = FindObjectOfType(typeof(Light)) as Light;
		aLight.color = LightColor;

	
	}
}
