/*
 * Sets global fog to this component's enabled flag only while its camera renders, then restores
 * the previous setting afterward.
 */
using UnityEngine;

 
public class RemoveFog : MonoBehaviour {
	[AddComponentMenu("Rendering/Fog Layer")]
    private bool revertFogState;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}



    void OnPreRender()
    {
		revertFogState = RenderSettings.fog;
 
        RenderSettings.fog = enabled;
    }
 
    void OnPostRender()
    {
        RenderSettings.fog = revertFogState;
    }
}
