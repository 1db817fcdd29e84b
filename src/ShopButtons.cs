/*
 * Resets all shop tabs to white and highlights one; ids start at 1, so id 1 colors tabImages[0].
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButtons : MonoBehaviour {
	
	
	 public Image[] tabImages;
    public Color highlightColor;

    public void highlightBtn(int id)
    {
       foreach(Image tab in tabImages)
        {
         tab.color = Color.white;
        }
        tabImages[id - 1].color = highlightColor;
    }

}
