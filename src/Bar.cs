using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI bar: shows pcur of pmax as the fill of its Image.
/// </summary>
public class Bar : MonoBehaviour {
	public int pmax;
	public int pcur;

	public void SetMax(int max){
		pmax = max;
		Show();
	}

	public void SetCurrent(int current){
		pcur = current;
		Show();
	}

	void Show(){
		GetComponent<Image>().fillAmount = pmax > 0 ? Mathf.Clamp(pcur, 0, pmax) / (float)pmax : 0;
	}
}
