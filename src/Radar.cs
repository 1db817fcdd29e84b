/*
 * Draws a rotating radar of bot dinosaurs around the player. Awake caches the player's transform
 * and the PlayerController holding the dinos list. Each Update turns the radar with the player's
 * yaw, hides every blip, then recolors and places the blip whose index matches each bot.
 */
using UnityEngine;
using UnityEngine.UI;

public class Radar : MonoBehaviour
{
    const float MAXR = 150f;
    /// <summary>
    /// Blip images, paired with plc.dinos by index; bots beyond its length get no blip.
    /// </summary>
    public GameObject[] gr;
    private Transform pltr;
    private PlayerController plc;
    private Color calpha;
    private float x, y;
    private float a;

    void Awake()
    {
        // Fully transparent white, used to hide a blip.
        calpha = new Color(1f, 1f, 1f, 0f);
        pltr = GameObject.Find("Player").transform;
        plc = GameObject.Find("GameManager").GetComponent<PlayerController>();
    }

    // Update is called once per frame
    void Update()
    {
        a = pltr.transform.rotation.eulerAngles.y;
        transform.rotation = Quaternion.Euler(0, 0, a);
        for (int i = 0; i < gr.Length; i++)
            gr[i].GetComponent<Image>().color = calpha;
        for (int i = 0; i < plc.dinos.Count; i++)
        {
            if (plc.dinos[i] != null)
            {
                if (plc.dinos[i].GetComponent<BotController>() != null && i < plc.dinos.Count && i < gr.Length)
                {
                    Vector3 target = plc.dinos[i].transform.position - pltr.position;
                    // Compares distance squared, so the limit is about 126 units: an offset of
                    // (40, 0, -60) gives 5200 and shows.
                    if (target.sqrMagnitude < 16000f)
                    {
                        if (plc.dinos[i].GetComponent<BotController>().agressive)
                        {
                            gr[i].GetComponent<Image>().color = Color.red;
                        }
                        else
                        {
                            gr[i].GetComponent<Image>().color = Color.green;
                        }
                    }
                    else
                    {
                        gr[i].GetComponent<Image>().color = calpha;
                    }
                    a = pltr.rotation.eulerAngles.y;
                    // Half-scale top-down mapping: world x and z become blip x and y, so that
                    // offset lands at (20, -30).
                    gr[i].transform.localPosition = new Vector3(target.x / 2f, target.z / 2f, 0);
                }
            }
        }
    }
}
