/*
 * Turns objects tagged "dino", gathered once in Awake, on or off by their distance from this
 * object. While on is set, each frame checks five of them in round-robin order.
 */
using UnityEngine;

public class optimizeLOD : MonoBehaviour {

public float dist;
public bool on;
private GameObject[] g;
private int x=0;
private Vector3 vdist;
// Use this for initialization
void Awake () {
g = GameObject.FindGameObjectsWithTag("dino");
Debug.Log("<color=red>"+"OBJS:"+g.Length.ToString()+"</color>");

	}
	
	// Update is called once per frame
	void Update () {
	if(on && g.Length>0){
		for(int i=1;i<=5;i++){
		x++; if(x>=g.Length){x=0;}
		if(g[x]!=null){
			vdist = g[x].transform.position-transform.position;
			if(g[x].activeSelf==true){
				// Objects at or beyond dist are disabled, and inactive ones within it are enabled
				// again.
				if(vdist.magnitude >= dist){g[x].SetActive(false);}
			}else{
			if(vdist.magnitude <= dist){g[x].SetActive(true);}
			}
		}
		}
		}
	}
	
}
