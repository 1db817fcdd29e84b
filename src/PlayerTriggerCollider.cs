/*
 * Tracks the last object the player's trigger touched. A "car" sets PlayerController health to
 * zero, and "food" starts a 1.2 second lock during which new enters and exits are ignored.
 */
using UnityEngine;

public class PlayerTriggerCollider : MonoBehaviour {

public GameObject colobj;
public float freezet;
public string coltag;
public float d;

void Update()
	{
	
	freezet-=Time.deltaTime;
	
	if(freezet<0){freezet=0;}
	else
	if(freezet>=0){
	if(coltag=="food"){
			if(colobj!=null){
				d = Vector3.Distance(colobj.transform.position,transform.position);
				// The food lock ends early once that object is more than 11 units away.
				if(d>11){
					freezet=0; colobj=null; coltag="null";
					}
				}
			
			}
	
			}
	
	}


void OnTriggerEnter(Collider col)
	{
		if(freezet==0){
			
		if(col.gameObject!=null){
			colobj=col.gameObject;
			coltag = col.gameObject.tag;
				switch(coltag){
					case "food":freezet=1.2f;break;
					case "car":GameObject.Find("GameManager").GetComponent<PlayerController>().healthCurrent=0; break;
			}
			}
			else {coltag="null";}
		
		}

	}
	
void OnTriggerExit(Collider col)
	{
		if(freezet==0){
		colobj = null; coltag = "null";
		}
		}
	
	}
