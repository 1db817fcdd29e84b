/*
 * Each frame, shows btn1 and btn2 while any object in menu is active and hides them otherwise,
 * calling SetActive only when a state changes.
 */
using UnityEngine;

public class ShowHide : MonoBehaviour {
	public GameObject[] menu;
	public GameObject btn1;
	public GameObject btn2;
	
	
	bool b;
	
	int i;
	
	// Update is called once per frame
	void Update () {
	b=false;
		foreach(GameObject o in menu){
			if(o.activeSelf){b=true;}
			}
			
		if(b){
			if(!btn1.activeSelf){btn1.SetActive(true);}
			if(!btn2.activeSelf){btn2.SetActive(true);}
			}else {
			if(btn1.activeSelf){btn1.SetActive(false);}
			if(btn2.activeSelf){btn2.SetActive(false);}
			}
		
	}
}
