/*
 * Drives the menu scene. Start decides whether to open the level list, reads progress from the
 * same PlayerPrefs keys that GameManager uses, and marks locked level buttons. LoadLevel and
 * LoadSurvival store the chosen level as LevelCurrent and load the game scene, where GameManager
 * reads it back. Panels are shown by moving them on screen and hidden by moving them far off
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class MenuManager : MonoBehaviour {

    public RectTransform MainMenu;
    public RectTransform LevelMenu;
    public Sprite blocked;
    public GameObject[] lvlButton;
    public GameObject textLoading;

	// Данные игрока
	[System.Serializable]
	public struct PlayerData
	{
		public int LevelCurrent;
		public int LevelEnded;
		public int LevelMax;
		public int Score;
		public int GAMEMODE;
		
	}
	public PlayerData playerInfo;
    
void Start()
	{
		// param_level is reset to 0 after use, so later menu visits open the main menu.
		HidePanel(LevelMenu);
        if(PlayerPrefs.HasKey("param_level"))
        {
            if(PlayerPrefs.GetInt("param_level")==1)
            {
                ShowPanel(LevelMenu);
                HidePanel(MainMenu);
                PlayerPrefs.SetInt("param_level",0);
            }
        }

		LoadPlayerData();

        LockClosedLevels(lvlButton.Length);
	}

// Загрузка данных игрока
	void LoadPlayerData()
	{
		
		if (PlayerPrefs.HasKey("LevelCurrent"))
		{
			playerInfo.LevelCurrent = PlayerPrefs.GetInt("LevelCurrent");
		}

        if (PlayerPrefs.HasKey("LevelEnded"))
        {
            playerInfo.LevelEnded = PlayerPrefs.GetInt("LevelEnded");
        }
        
        if (PlayerPrefs.HasKey("Score"))
        {
            playerInfo.Score = PlayerPrefs.GetInt("Score");
        }

		if (PlayerPrefs.HasKey("GAMEMODE"))
        {
            playerInfo.GAMEMODE = PlayerPrefs.GetInt("GAMEMODE");
        }
        
		
	}
	
public void SetGameMode(int a){
// Kept in memory until LoadLevel or LoadSurvival saves it.
playerInfo.GAMEMODE=a;
}
	
// Сохранение данных игрока
	void SavePlayerData()
	{
		PlayerPrefs.SetInt("LevelCurrent", playerInfo.LevelCurrent);
        PlayerPrefs.SetInt("LevelEnded", playerInfo.LevelEnded);
        PlayerPrefs.SetInt("Score", playerInfo.Score);
        PlayerPrefs.SetInt("GAMEMODE", playerInfo.GAMEMODE);
	}

// Панели
    public void ShowPanel(RectTransform panelRect)
    {
        panelRect.anchoredPosition = Vector2.zero;
    }

    public void HidePanel(RectTransform panelRect)
    {
        panelRect.anchoredPosition = new Vector2(10000, 0);        
    }

    public void LoadLevel(int levelID)
	{
		// LevelMax is never loaded here, so it keeps its serialized inspector value. With
		// LevelEnded 2 and LevelMax 5, levels up to 3 open.
		if(levelID <= playerInfo.LevelEnded + 1 && levelID <= playerInfo.LevelMax)
		{
			playerInfo.LevelCurrent = levelID;
			SavePlayerData();

            textLoading.GetComponent<Text>().enabled = true;
			
			LANRIDORFlurry.Instance.pSetEventKeyVal ("Tap Opened Level", "Level "+levelID);

			Debug.Log("Level " + levelID + " loaded");
			Application.LoadLevel("game");
		}
		else
		LANRIDORFlurry.Instance.pSetEventKeyVal ("Tap Closed Level", "Level "+levelID);
	}
	
public void LoadSurvival()
	{
		Debug.Log("SURVIVAL MODE ACTIVATED");
		// GameManager treats level 8 specially on restart and on loss.
		playerInfo.LevelCurrent = 8;
			SavePlayerData();

            textLoading.GetComponent<Text>().enabled = true;
			
					Application.LoadLevel("game");
		
		}

// Блокируем кнопки закрытых уровней
	void LockClosedLevels(int n)
	{
		for(int i = 0; i < n; i++)
		{
			// With LevelEnded 2 and LevelMax 5, buttons 3 and 4 are locked and buttons 0 to 2 stay
			// open.
			if(i > playerInfo.LevelEnded || playerInfo.LevelMax <= i)
			{
				lvlButton[i].transform.FindChild("Text").GetComponent<Text>().enabled = false;
				lvlButton[i].GetComponent<Image>().sprite = blocked;
			}
		}
	}
	
public void OpenGameURL(string sURL){
Application.OpenURL(sURL);
}



}
