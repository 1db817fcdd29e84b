/*
 * Runs one game level. It keeps the player's progress and stats in the PlayerData struct:
 * LoadPlayerData reads them from PlayerPrefs on Start, and SavePlayerData writes them back before
 * most scene loads. Awake loads the bear skin materials and hat prefabs and finds the bone
 * transforms, which SetTexture and SetShapka then apply and persist. ChangeState, Win and Lose set
 * gameState and Time.timeScale. Win records a per-level star count, and Lose deletes every saved
 * key. Level 8 is handled separately on restart, keeping only level keys.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class GameManager : MonoBehaviour {

//Канвасы состояний
public GameObject screenGame;
public GameObject screenPause;
public GameObject screenWin;
public GameObject screenLose;
public GameObject f2pLose;
public GameObject paidLose;
public GameObject goldForVideo;

//Спавн аптечек
public GameObject medKitSpawnZone;



	// Игровое состояние игры
	public enum GameState
	{
		Play,
		Pause,
		Win,
		Lose
	}
	/// <summary>
	/// Read by other components such as FadeRed, which advance only while it is Play.
	/// </summary>
	public GameState gameState;

//Hat n skin
public GameObject PL;
public string gameURL;
public Vector2 JoyPos;

public GameObject bearPlayer;
/// <summary>
/// Indexed by skin id in SetTexture, so valid ids are 0 to 3.
/// </summary>
private Material[] bearTextures;
/// <summary>
/// Indexed by hat id in SetShapka, so valid ids are 0 to 4.
/// </summary>
private UnityEngine.Object[] bearShapki;
private Transform bearNeck;
private Transform bearSpineHigh;
private Transform bearSpineLow;
private GameObject shapkaCurrent;

/// <summary>
/// Skin that the parameterless SetTexture reapplies.
/// </summary>
public int prevSkin;

public Sprite[] star;

// Данные игрока
[System.Serializable]
	public struct PlayerData
	{
		public int LevelCurrent;
		public int LevelEnded;
		public int LevelMax;
		public int Score;
		public int Star;
		public int AttackDamage;
		public int Respect;
		public int SkinAvailable;
		public int HatAvailable;
		public int SkinActive;
		public int HatActive;
		public int HpMax;
		public int EnergyMax;
		public int FoodMax;
		public int O2Max;
		public int XP;
		public int PLEVEL;
		public int PHEALTH;
		public int PENERGY;
		public int PO2;
		public int PFOOD;
		public int GAMEMODE;
		
	}
/// <summary>
/// LoadPlayerData and SavePlayerData use the field names as PlayerPrefs keys; LevelMax, Star and
/// GAMEMODE are neither loaded nor saved by those two methods.
/// </summary>
public PlayerData playerInfo;

/// <summary>
/// Counts PauseCounter calls and goes back to 0 after the third.
/// </summary>
private int pauseCount;
public GameObject btnCHEAT;


void Awake(){

f2pLose.SetActive(true); paidLose.SetActive(false); goldForVideo.SetActive(true);
// Transform.Find returns null when a path is missing, so a changed player hierarchy makes this
// line throw and leaves the bone fields null.
bearPlayer = PL.transform.Find("BearPlayer/BEAR").gameObject;
		bearTextures = new Material[4];
		bearTextures[0] = Resources.Load("BearTextures/BEAR_diff") as Material;
		bearTextures[1] = Resources.Load("BearTextures/BEAR_diff_spec") as Material;
		bearTextures[2] = Resources.Load("BearTextures/BEAR_diff_spec2") as Material;
		bearTextures[3] = Resources.Load("BearTextures/BEAR_diff_spe3c") as Material;
bearShapki = new UnityEngine.Object[5];
		bearShapki[0] = UnityEngine.Resources.Load("BearShapki/yshanka");
		bearShapki[1] = UnityEngine.Resources.Load("BearShapki/sharv");
		bearShapki[2] = UnityEngine.Resources.Load("BearShapki/cviter");
		bearShapki[3] = UnityEngine.Resources.Load("BearShapki/balalaika");
		bearShapki[4] = UnityEngine.Resources.Load("BearShapki/kid");
		// Bones that SetShapka uses as hat parents.
		bearNeck = PL.transform.Find("BearPlayer/BEAR_/BEAR_ Pelvis/BEAR_ Spine/BEAR_ Spine1/BEAR_ Neck/BEAR_ Neck1");
		bearSpineHigh = PL.transform.Find("BearPlayer/BEAR_/BEAR_ Pelvis/BEAR_ Spine/BEAR_ Spine1");
		bearSpineLow = PL.transform.Find("BearPlayer/BEAR_/BEAR_ Pelvis/BEAR_ Spine");
				
}

void Start(){
		
		// Data is loaded before anything else, and Star is cleared for the new level before play
		// begins.
		LoadPlayerData();
		MedKitInitializer();
		playerInfo.Star=0;
		
		ChangeState("Play");
	}
	
void MedKitInitializer(){
Object medkit;
medkit  = Resources.Load("MedKit");

	// childCount is captured once in i, so medkits parented to the zone inside the loop are not
	// treated as new spawn points.
	for(int i = medKitSpawnZone.transform.childCount, j = 0; j < i; j++)
			{
			Transform spawnpoint = medKitSpawnZone.transform.GetChild(j);
			GameObject item = (GameObject)Instantiate(medkit, spawnpoint.position, spawnpoint.rotation);
			item.transform.parent = medKitSpawnZone.transform;

			}

}

public void SetJoy(Vector2 v){
JoyPos = v;
}
	
	
/// <summary>
/// An id outside 0 to 3 throws; a valid id is written to PlayerPrefs at once rather than waiting
/// for SavePlayerData.
/// </summary>
public void SetTexture(int texture_id){
		
		SkinnedMeshRenderer selfRenderer = bearPlayer.GetComponent<SkinnedMeshRenderer>();
		selfRenderer.material = bearTextures[texture_id];
		playerInfo.SkinActive = texture_id;
		PlayerPrefs.SetInt("SkinActive", playerInfo.SkinActive);
	}
	
public void SetTexture(){
		SetTexture(prevSkin);
		}
	
public void PauseCounter(){
		pauseCount++;
		// GBNHZshow.Instance.ShowNow runs on every third call, e.g. calls 3, 6 and 9.
		if(pauseCount==3){ GBNHZshow.Instance.ShowNow(); pauseCount=0;}
		}
		

public void SetShapka(int shapka_id){
		// Any existing hat is destroyed first, so at most one is attached.
		if(shapkaCurrent!=null) {Destroy(shapkaCurrent);}
		
		// Ids above 4 leave the bear without a hat and do not change HatActive, so the default
		// HatActive of 5 from LoadPlayerData means no hat; negative ids throw.
		if(shapka_id<=4){
		
		shapkaCurrent = (GameObject)Instantiate(bearShapki[shapka_id]);
		// Ids 0 and 1 attach to the neck, 2 and 4 to the upper spine, and 3 to the lower spine.
		// The false argument keeps the prefab's local offsets relative to that bone.
		switch (shapka_id){
			case 0: 
			case 1: shapkaCurrent.transform.SetParent(bearNeck, false); break;
			case 2:
			case 4: shapkaCurrent.transform.SetParent(bearSpineHigh, false); break;
			case 3: shapkaCurrent.transform.SetParent(bearSpineLow, false); break;
		}
		playerInfo.HatActive = shapka_id; PlayerPrefs.SetInt("HatActive", playerInfo.HatActive);
		
		}
		
		}
		
void Update(){
		if(Input.GetKeyDown(KeyCode.G)){
		LevelRestart();
		}
	}
		
// Изменения состояния игры
	public void ChangeState(string state)
	{
		// Pause, Win and Lose freeze time with timeScale 0. An unknown string only logs a warning
		// and leaves both gameState and timeScale unchanged.
		Debug.Log("Switch game state to " + state);

		switch (state)
		{
		case "Play":
			gameState = GameState.Play;
			Time.timeScale=1;
			break;
		case "Pause":
			gameState = GameState.Pause;
				Time.timeScale=0;
			break;
		case "Win":
			gameState = GameState.Win;
			Time.timeScale=0;
			break;
		case "Lose":
			gameState = GameState.Lose;
			Time.timeScale=0;
			break;
		default:
			Debug.LogWarning("STATE NOT FOUND!");
			break;
		}
	}

// Рестарт игрового уровня через меню
	public void LevelRestart()
	{
		
		// On level 8 every key is wiped and only the four level keys are restored, so stats start
		// fresh; on other levels the full state is saved.
		if(playerInfo.LevelCurrent!=8){
		SavePlayerData();
		}else {
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("LevelCurrent", playerInfo.LevelCurrent);
		PlayerPrefs.SetInt("LevelEnded", playerInfo.LevelEnded);
		PlayerPrefs.SetInt("LevelMax", playerInfo.LevelMax);
		PlayerPrefs.SetInt("PLEVEL", playerInfo.PLEVEL);
		}
		// Time.timeScale is global and survives scene loads, so it must be reset from the 0 set by
		// Pause, Win or Lose.
		Time.timeScale = 1;
		Application.LoadLevel("game");
		
	}
	
	public void LevelLoseRestart(){
	
	// Everything is wiped, and the game restarts at level 8 if that was the current level,
	// otherwise at level 1.
	PlayerPrefs.DeleteAll();
	PlayerPrefs.SetInt("LevelCurrent",playerInfo.LevelCurrent==8?8:1);
	Time.timeScale = 1;
	Application.LoadLevel("game");
	}
	
	public void LoadMenuLose()
	{
	
			Time.timeScale = 1;
		
		
		Application.LoadLevel("menu");
	}

// Переход на следующий игровой уровень (обновление данных игрока)
	public void LevelNext()
	{
		SavePlayerData();
		playerInfo.LevelCurrent ++;
		// The second save stores the incremented LevelCurrent, which LoadPlayerData reads when the
		// game scene reloads.
		SavePlayerData();

		Time.timeScale = 1;
		Application.LoadLevel("game");
	}

//ЗАГРУЗКА ГЛАВНОГО МЕНЮ
public void LoadMenu()
	{
		// MenuManager.Start reads param_level: 0 opens the main menu, and 1 (set by
		// LoadMenulLevel) opens the level list.
		PlayerPrefs.SetInt("param_level", 0);
		SavePlayerData();
		
		Time.timeScale = 1;
		
		Application.LoadLevel("menu");
	}

//ЗАГРУЗКА МЕНЮ С УРОВНЯМИ
public void LoadMenulLevel()
	{
	PlayerPrefs.SetInt("param_level", 1);
		SavePlayerData();
		Time.timeScale = 1;
		
		Application.LoadLevel("menu");
	}

// Проигрыш
	public void Lose()
	{
		
		// The state is set directly rather than through ChangeState, with the same effect as
		// ChangeState("Lose").
		gameState = GameState.Lose;
		Time.timeScale = 0;

		Debug.Log("Lose");

		screenGame.SetActive(false);
		
		screenLose.SetActive(true);
		
			GBNHZshow.Instance.ShowNow();
			
		// This deletes every PlayerPrefs key, including the per-level star records written by
		// SetLevelStar.
		TrashPlayerData();

	}

// Победа
	public void Win()
	{
		// Star is always 3 here, so the clamp changes nothing and star[3] is shown; the star array
		// needs at least four sprites.
		playerInfo.Star=3;
		gameState = GameState.Win;
		Time.timeScale = 0;

		Debug.Log("Win " + playerInfo.Star + " stars");

		screenGame.SetActive(false);
		screenWin.SetActive(true);

		playerInfo.Star = Mathf.Clamp(playerInfo.Star, 0, 3);

		SetLevelStar(playerInfo.Star);

		// LevelEnded only ever increases, and it reaches PlayerPrefs on the next SavePlayerData
		// call, e.g. from LevelNext or LoadMenu.
		if (playerInfo.LevelCurrent > playerInfo.LevelEnded)
		{
			playerInfo.LevelEnded = playerInfo.LevelCurrent;
		}

        screenWin.transform.Find("Image").GetComponent<Image>().sprite = star[playerInfo.Star];

        LANRIDORFlurry.Instance.pSetEventKeyVal ("Win Level", playerInfo.LevelCurrent.ToString());
        
	}

// Загрузка данных игрока
	public void LoadPlayerData()
	{
        // LevelCurrent, LevelEnded and Score keep their current values when the key is missing;
        // the other fields fall back to fixed defaults.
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
        
        if (PlayerPrefs.HasKey("HpMax"))
        {
            playerInfo.HpMax = PlayerPrefs.GetInt("HpMax");
        }
        else {playerInfo.HpMax=40;}
        
        if (PlayerPrefs.HasKey("EnergyMax"))
        {
            playerInfo.EnergyMax = PlayerPrefs.GetInt("EnergyMax");
        }
        else {playerInfo.EnergyMax=60;}
        
        if (PlayerPrefs.HasKey("FoodMax"))
        {
            playerInfo.FoodMax = PlayerPrefs.GetInt("FoodMax");
        }
        else {playerInfo.FoodMax=50;}
        
        if (PlayerPrefs.HasKey("O2Max"))
        {
            playerInfo.O2Max = PlayerPrefs.GetInt("O2Max");
        }
        else {playerInfo.O2Max=80;}

		if (PlayerPrefs.HasKey("AttackDamage"))
        {
            playerInfo.AttackDamage = PlayerPrefs.GetInt("AttackDamage");
        }
        else{playerInfo.AttackDamage=0;}

		if (PlayerPrefs.HasKey("Respect"))
        {
            playerInfo.Respect = PlayerPrefs.GetInt("Respect");
        }
        else{playerInfo.Respect=0;}

		if (PlayerPrefs.HasKey("HatAvailable"))
        {
            playerInfo.HatAvailable = PlayerPrefs.GetInt("HatAvailable");
        }
        else{playerInfo.HatAvailable=0;}

		if (PlayerPrefs.HasKey("SkinAvailable"))
        {
            playerInfo.SkinAvailable = PlayerPrefs.GetInt("SkinAvailable");
        }
        else{playerInfo.SkinAvailable=0;}

		if (PlayerPrefs.HasKey("HatActive"))
        {
            playerInfo.HatActive = PlayerPrefs.GetInt("HatActive");
        }
        else{playerInfo.HatActive=5;}

		if (PlayerPrefs.HasKey("SkinActive"))
        {
            playerInfo.SkinActive = PlayerPrefs.GetInt("SkinActive");
        }
        else{playerInfo.SkinActive=0;}
        
        if (PlayerPrefs.HasKey("XP"))
        {
            playerInfo.XP = PlayerPrefs.GetInt("XP");
        }
        else{playerInfo.XP=6800;playerInfo.XP=0; PlayerPrefs.SetInt("XP",playerInfo.XP);}
        
        if (PlayerPrefs.HasKey("PLEVEL"))
        {
            playerInfo.PLEVEL = PlayerPrefs.GetInt("PLEVEL");
        }
        else{playerInfo.PLEVEL=1;}
        
        // Current health, energy, food and O2 default to their maximums, so the max values must be
        // loaded above them.
        if (PlayerPrefs.HasKey("PHEALTH"))
        {
            playerInfo.PHEALTH = PlayerPrefs.GetInt("PHEALTH");
        }
        else{playerInfo.PHEALTH=playerInfo.HpMax;}
        
        if (PlayerPrefs.HasKey("PENERGY"))
        {
            playerInfo.PENERGY = PlayerPrefs.GetInt("PENERGY");
        }
        else{playerInfo.PENERGY=playerInfo.EnergyMax;}
        
        if (PlayerPrefs.HasKey("PFOOD"))
        {
            playerInfo.PFOOD = PlayerPrefs.GetInt("PFOOD");
        }
        else{playerInfo.PFOOD=playerInfo.FoodMax;}
        
        if (PlayerPrefs.HasKey("PO2"))
        {
            playerInfo.PO2 = PlayerPrefs.GetInt("PO2");
        }
        else{playerInfo.PO2=playerInfo.O2Max;}
        
        		
	}

// Сохранение данных игрока
	public void SavePlayerData()
	{
        PlayerPrefs.SetInt("LevelCurrent", playerInfo.LevelCurrent);
        PlayerPrefs.SetInt("LevelEnded", playerInfo.LevelEnded);
        PlayerPrefs.SetInt("Score", playerInfo.Score);
		PlayerPrefs.SetInt("Respect", playerInfo.Respect);
		PlayerPrefs.SetInt("AttackDamage", playerInfo.AttackDamage);
		PlayerPrefs.SetInt("HatAvailable", playerInfo.HatAvailable);
		PlayerPrefs.SetInt("SkinAvailable", playerInfo.SkinAvailable);
		PlayerPrefs.SetInt("HatActive", playerInfo.HatActive);
		PlayerPrefs.SetInt("SkinActive", playerInfo.SkinActive);
		PlayerPrefs.SetInt("HpMax", playerInfo.HpMax);
		PlayerPrefs.SetInt("EnergyMax", playerInfo.EnergyMax);
		PlayerPrefs.SetInt("FoodMax", playerInfo.FoodMax);
		PlayerPrefs.SetInt("O2Max", playerInfo.O2Max);
		// Health, energy or food below 20 is refilled to its max in memory before saving; e.g.
		// PHEALTH 15 with HpMax 40 is saved as 40.
		if(playerInfo.PHEALTH<20){playerInfo.PHEALTH=playerInfo.HpMax;}
		PlayerPrefs.SetInt("PHEALTH", playerInfo.PHEALTH);
		if(playerInfo.PENERGY<20){playerInfo.PENERGY=playerInfo.EnergyMax;}
		PlayerPrefs.SetInt("PENERGY", playerInfo.PENERGY);
		if(playerInfo.PFOOD<20){playerInfo.PFOOD=playerInfo.FoodMax;}
		PlayerPrefs.SetInt("PFOOD", playerInfo.PFOOD);
		
		
		PlayerPrefs.SetInt("XP", playerInfo.XP);
		
		PlayerPrefs.SetInt("PLEVEL",playerInfo.PLEVEL);
		Debug.Log("L"+playerInfo.PLEVEL+" XP"+playerInfo.XP+"  H"+playerInfo.PHEALTH+" E"+playerInfo.PENERGY+" F"+playerInfo.PFOOD);
		
	}

// Очистка данных сессии
	public void TrashPlayerData()
	{
		// Deletes every key, including param_level and the lvlN star records, not just the session
		// stats.
		LANRIDORFlurry.Instance.pSetEventStr("Lose");
        PlayerPrefs.DeleteAll();
	}
	
	
public void TestCheat(){
// Changes memory only; the XP is persisted on the next SavePlayerData call.
playerInfo.XP+=1000;
	
	}
	
// Получаем количество звезд на уровне
	private int GetLevelStar()
	{
		// Returns 0 when the level has no star record yet.
		int stars = 0;
		string levelKey = "lvl" + playerInfo.LevelCurrent.ToString();

		if (PlayerPrefs.HasKey(levelKey))
		{
			stars = PlayerPrefs.GetInt(levelKey);
		}

		return stars;
	}

// Устанавливаем количество звезд на уровне
	private void SetLevelStar(int stars)
	{
		int prevStars = 0;
		// Keys look like "lvl4" for LevelCurrent 4.
		string levelKey = "lvl" + playerInfo.LevelCurrent.ToString();

		if (PlayerPrefs.HasKey(levelKey))
		{
			prevStars = PlayerPrefs.GetInt(levelKey);

			// Stored stars only go up: a stored 2 with a new 3 saves 3, while a stored 3 with a
			// new 1 is left as it is.
			if (prevStars < stars)
			{
				PlayerPrefs.SetInt(levelKey, stars);
				Debug.Log("saved stars: ");
Debug.Log(stars);
			}
		}
		else
		{
			PlayerPrefs.SetInt(levelKey, stars);
			Debug.Log("saved stars: ");
Debug.Log (stars);
		}
	}
	
	
	public void OpenGameURL(string sURL){
Application.OpenURL(sURL);
}



}
