/*
 * Shows a colored overlay on this object's Image at a chosen alpha, then fades it out while the
 * game is in Play; StartFade begins each fade and Update runs it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeRed : MonoBehaviour {
	public Color color;
	public bool on;
	public float intensity;
	GameManager gm;
	PlayerController pl;

	public float speed;
	private float t;
	
	void Awake(){
		t=0;
		gm = GameObject.Find("GameManager").GetComponent<GameManager>();
		pl = GameObject.Find("GameManager").GetComponent<PlayerController>();
		}
	
	public void StartFade(){
	GetComponent<Image>().color = new Color (color.r,color.g,color.b,intensity);
	t=intensity;
	on=true;
		}
	
	void Update(){
		if(gm.gameState==GameManager.GameState.Play){
		if(on){
		// t falls by speed per second, so intensity 0.8 with speed 2 reaches zero in about 0.4
		// seconds.
		t-=Time.deltaTime * speed;
		GetComponent<Image>().color = new Color(color.r,color.g,color.b,t);
		if(t<0){
		GetComponent<Image>().color = new Color(color.r,color.g,color.b,0);
		on=false;
			}
			}
			}
	
		}
	
	}
