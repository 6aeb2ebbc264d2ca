/*
 * Holds the player's saved progress and settings and copies them to and from PlayerPrefs. Save
 * writes each field under its own key, storing booleans as 1 or 0 and the three arrays as
 * comma-joined strings. Load reads them back only when a coin key exists; otherwise the fields
 * keep their defaults. CoinUpSave updates just the coin key.
 */
using UnityEngine;

public class SaveLoad : MonoBehaviour
{
    public int bestscore;

    public int coin;

    /// <summary>
    /// Unlock flags indexed by character or accessory number. Awake opens index 0 of each.
    /// </summary>
    public bool[] player_opened = new bool[300];
    public bool[] acc_opened = new bool[300];
    public int currentAcc;
    public int currentPlayer;

    public bool musicOn = true;
    public bool soundOn = true;
    public bool firstPlay = true;
    public bool bgOn = true;

    public int playCount;
    public int reviveCount;

    public int attendanceCount;
    public System.DateTime lastPlayDate = System.DateTime.Now.Date;

    public int bonus_inarow;

	public bool removeAd;

	public int locale;

    public int duplicateCnt;

    public int[] dummys = new int[10];

    private void Awake()
    {
        player_opened[0] = true;
        acc_opened[0] = true;
    }

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Adds to the coin total and writes only that key, leaving every other field to the next Save.
    /// </summary>
    public void CoinUpSave(int addAmount)
    {
        coin += addAmount;

        PlayerPrefs.SetInt("coin", coin);
    }

    public void Save()
    {
        PlayerPrefs.SetInt("coin", coin);
        PlayerPrefs.SetInt("bestscore", bestscore);
        PlayerPrefs.SetInt("currentAcc", currentAcc);
        PlayerPrefs.SetInt("currentPlayer", currentPlayer);
        PlayerPrefs.SetInt("playCount", playCount);
        PlayerPrefs.SetInt("reviveCount", reviveCount);
        PlayerPrefs.SetInt("attendanceCount", attendanceCount);
        PlayerPrefs.SetInt("bonus_inarow", bonus_inarow);
        PlayerPrefs.SetInt("musicOn", musicOn ? 1 : 0);
        PlayerPrefs.SetInt("soundOn", soundOn ? 1 : 0);
		PlayerPrefs.SetInt("removeAd", removeAd ? 1 : 0);
        PlayerPrefs.SetInt("firstPlay", firstPlay ? 1 : 0);
		PlayerPrefs.SetInt("locale", locale);
        PlayerPrefs.SetInt("bgOn", bgOn ? 1 : 0);
        PlayerPrefs.SetInt("duplicateCnt", duplicateCnt);

        // The date is written with DateTime.ToString and read back with DateTime.Parse, both using
        // the current culture.
        PlayerPrefs.SetString("lastPlayDate", lastPlayDate.ToString());

        string player_openedSTR = string.Empty;
        string acc_openedSTR = string.Empty;
        string dummySTR = string.Empty;

        // Each array is written as its ToString values joined by commas, so a 300-entry flag array
        // becomes "True,False,..." with 299 commas and none at the end.
        for (int i = 0; i < player_opened.Length; i++)
        {
            player_openedSTR += player_opened[i].ToString();

            if(i < player_opened.Length - 1)
            {
                player_openedSTR += ",";
            }
        }
        for (int i = 0; i < acc_opened.Length; i++)
        {
            acc_openedSTR += acc_opened[i].ToString();

            if (i < acc_opened.Length - 1)
            {
                acc_openedSTR += ",";
            }
        }
        for (int i = 0; i < dummys.Length; i++)
        {
            dummySTR += dummys[i].ToString();

            if (i < dummys.Length - 1)
            {
                dummySTR += ",";
            }
        }
        PlayerPrefs.SetString("player_opened", player_openedSTR);
        PlayerPrefs.SetString("acc_opened", acc_openedSTR);
        PlayerPrefs.SetString("dummys", dummySTR);
    }

    public void Load()
    {
        if (PlayerPrefs.HasKey("coin"))
        {
            coin = PlayerPrefs.GetInt("coin");
            bestscore = PlayerPrefs.GetInt("bestscore");
            currentAcc = PlayerPrefs.GetInt("currentAcc");
            currentPlayer = PlayerPrefs.GetInt("currentPlayer");
            playCount = PlayerPrefs.GetInt("playCount");
            reviveCount = PlayerPrefs.GetInt("reviveCount");
            attendanceCount = PlayerPrefs.GetInt("attendanceCount");
            bonus_inarow = PlayerPrefs.GetInt("bonus_inarow");
            // A boolean is true only for a stored 1.
            musicOn = (PlayerPrefs.GetInt("musicOn") == 1 ? true : false);
            soundOn = (PlayerPrefs.GetInt("soundOn") == 1 ? true : false);
			removeAd = (PlayerPrefs.GetInt("removeAd") == 1 ? true : false);
            firstPlay = (PlayerPrefs.GetInt("firstPlay") == 1 ? true : false);
			locale = PlayerPrefs.GetInt("locale");
            bgOn = (PlayerPrefs.GetInt("bgOn") == 1 ? true : false);
            duplicateCnt = PlayerPrefs.GetInt("duplicateCnt");

            lastPlayDate = System.DateTime.Parse(PlayerPrefs.GetString("lastPlayDate"));

            // Split gives one entry per stored element, and the loops below fill the arrays in
            // that order from index 0.
            string[] player_openedSTR = PlayerPrefs.GetString("player_opened").Split(',');
            string[] acc_openedSTR = PlayerPrefs.GetString("acc_opened").Split(',');
            string[] dummySTR = PlayerPrefs.GetString("dummys").Split(',');
            for (int i = 0; i < player_openedSTR.Length; i++)
            {
                // Only the exact text "True", as bool.ToString writes it, sets a flag.
                player_opened[i] = (player_openedSTR[i] == "True" ? true : false);
            }
            for (int i = 0; i < acc_openedSTR.Length; i++)
            {
                acc_opened[i] = (acc_openedSTR[i] == "True" ? true : false);
            }
            for (int i = 0; i < dummySTR.Length; i++)
            {
                // Convert.ToInt32 parses each entry and throws on text that is not a number.
                dummys[i] = System.Convert.ToInt32(dummySTR[i]);
            }
        }
    }
}
