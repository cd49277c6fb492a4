/*
 * Keeps the player's saved data in PlayerPrefs and the live diamond balance in memory, as one
 * object that survives scene loads. Awake copies the instance key strings into static fields, and
 * every getter and setter reads those static keys. Most setters write and flush at once. The
 * diamond count instead lives in nDiamonds: frame-by-frame coroutines change it and set
 * ui.updateCurrency after each change, and it reaches disk only through SetDiamondCurrency. The
 * debt field tracks diamonds paid for boosters, so OnApplicationQuit can add them back when
 * saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDataManager : MonoBehaviour
{

	// Singleton design pattern
	public static PlayerDataManager instance = null;
	/// <summary>
	/// Its updateCurrency flag is set after every change to the diamond count.
	/// </summary>
	public UI ui;

	// Player Preferences Keys
	public static string _KEY_BestScore;
	public static string _KEY_NDiamonds;
	public static string _KEY_Num_Extra_Time;

	public static string _KEY_PlayerSkin;

	public static string _KEY_PlayerSkinName;

	public static string _KEY_Settings_Music_On;
	public static string _KEY_Settings_Effects_On;

	// Boosters
	public static string _KEY_Skullk_Daddy;
	public static string _KEY_Bisket;
	public static string _KEY_Dicey;
	public static string _KEY_Dimple;
	public static string _KEY_Dingo;
	public static string _KEY_Goch;
	public static string _KEY_Jynka;
	public static string _KEY_MrSmow;
	public static string _KEY_Mufog;
	public static string _KEY_Stenuk;
	public static string _KEY_Tovrep;

	/// <summary>
	/// Live balance; the coroutines below change it in memory, and only SetDiamondCurrency writes a
	/// balance to disk.
	/// </summary>
	public int nDiamonds;

	/// <summary>
	/// Diamonds paid for boosters and not yet refunded; PayCurrency raises it, RestoreCurrency and
	/// AddCurrency reset it to zero, and OnApplicationQuit adds it to the saved balance.
	/// </summary>
	public int debt;
    
	[Header("Keys to saved data")]
	[SerializeField] string Key_BestScore_Input = ("FanskapetsNyckelSpel1_Score");
	string Key_NDiamonds_Input = "FanskapetsNyckelSpel1_AntaletDiamos";
	string Key_NBoosts_ET = "FanskapetsNyckelSpel1_Antaletextratider";

	string Last_Character_Index = "FanskapetsSenaps_Skin";

	string Last_Character_Name = "FanskapetsSenaps_Namn";

	string Settings_Music_On = "FanskapetsSenaps_Musikon";
	string Settings_Effects_On = "FanskapetsSenaps_Effectson";

	// BOOSTERS //
	string ID_SkullDaddy = "AmelioasSkullD";
    string _ID_Bisket = "DeodaraMODID";
    string _ID_Dicey = "RspoloID";
    string _ID_Dimple = "DppeppoID";
    string _ID_Dingo = "SaxcooiID";
    string _ID_Goch = "OiODUDID";
    string _ID_Jynka = "RepxosID";
    string _ID_MrSmow = "Pokoaiiud";
    string _ID_Mufog = "PolkokoID";
    string _ID_Stenuk = "NeiguioaID";
    string _ID_Tovrep = "OOIIIOD";

    // initializing singleton and DontDestroyOnLoad
    void Awake()
    {
        // Singleton pattern
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        // Dont destroy object on new scene loading
        DontDestroyOnLoad(gameObject);

        // These copies run on every Awake; the getters and setters read only the static keys, so
        // they need an Awake to have run first.
        _KEY_BestScore = Key_BestScore_Input;
        _KEY_PlayerSkin = Last_Character_Index;
        _KEY_PlayerSkinName = Last_Character_Name;
        _KEY_NDiamonds = Key_NDiamonds_Input;
        _KEY_Num_Extra_Time = Key_NBoosts_ET;

        _KEY_Settings_Music_On = Settings_Music_On;
        _KEY_Settings_Effects_On = Settings_Effects_On;

        _KEY_Skullk_Daddy = ID_SkullDaddy; ;
        _KEY_Bisket = _ID_Bisket;
        _KEY_Dicey = _ID_Dicey; ;
        _KEY_Dimple = _ID_Dimple; ;
        _KEY_Dingo = _ID_Dingo; ;
        _KEY_Goch = _ID_Goch; ;
        _KEY_Jynka = _ID_Jynka; ;
        _KEY_MrSmow = _ID_MrSmow; ;
        _KEY_Mufog = _ID_Mufog; ;
        _KEY_Stenuk = _ID_Stenuk; ;
        _KEY_Tovrep = _ID_Tovrep; ;
    }

    /// <summary>
    /// Deleting both sound keys on each launch makes GetMusicOn and GetEffectsOn fall back to their
    /// default of 1, so sound starts enabled on every run. The balance is then loaded from disk and
    /// the debt cleared.
    /// </summary>
    void Start()
    {
		// RESET sound settings
		PlayerPrefs.DeleteKey(_KEY_Settings_Music_On);
		PlayerPrefs.DeleteKey(_KEY_Settings_Effects_On);
		nDiamonds = GetDiamondCurrencyFromDisc();
		ui.updateCurrency = true;
		debt = 0;
    }

    public void Save()
    {
		// Save data
        PlayerPrefs.Save();
    }

    public void ClearAllData()
    {
        // Deletes every PlayerPrefs key, settings and boosters included; nDiamonds stays in
        // memory, and OnApplicationQuit writes it back.
        PlayerPrefs.DeleteAll();
    }

    void OnApplicationQuit()
    {
        // Saves the in-memory balance plus the unrefunded debt. Example: with 100 diamonds and a
        // 30-diamond booster paid, nDiamonds is 70 and debt is 30, so 100 is written.
        SetDiamondCurrency(nDiamonds + debt);
    }

    // Music settings:
    public void SetMusicOn(bool enabled)
    {
		int x = enabled ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Settings_Music_On, x);
        Save();
    }
    public bool GetMusicOn()
    {
        // A missing key yields 1, so music counts as on until it is set off; any nonzero stored
        // value reads as on.
        bool s = PlayerPrefs.GetInt(_KEY_Settings_Music_On, 1) == 0 ? false : true;
        return s;
    }

    // Sfx settings:
    public void SetEffectsOn(bool enabled)
    {
		int x = enabled ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Settings_Effects_On, x);
        Save();
    }
    public bool GetEffectsOn()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Settings_Effects_On, 1) == 0 ? false : true;
        return s;
    }

	// Score
    public void SaveNewBestScore(int newBest)
    {
		PlayerPrefs.SetInt(_KEY_BestScore, newBest);
        Save();
    }
	public int LoadNewBestScore()
	{
		return PlayerPrefs.GetInt(_KEY_BestScore, 0);
	}
	public void CompareBestScore(int newScore)
	{
		int newBestScore = LoadNewBestScore();
		// Only a strictly higher score is written; a tie leaves the stored best as it is.
		if (newScore > newBestScore)
		{
			SaveNewBestScore(newScore);
		}
	}

    // Skin Handling
    public void SetPlayerSkin(int i)
    {
        PlayerPrefs.SetInt(_KEY_PlayerSkin, i);
        Save();
    }
    public int GetPlayerSkinIndex()
    {
        return PlayerPrefs.GetInt(_KEY_PlayerSkin, 0);
    }
    public void SetPlayerSkinName(string name)
    {
        PlayerPrefs.SetString(_KEY_PlayerSkinName, name);
        Save();
    }
    public string GetPlayerSkinName()
    {
        return PlayerPrefs.GetString(_KEY_PlayerSkinName, string.Empty);
    }

	// Boosters
    public void SetNumExtraTime(int newSum)
    {
		PlayerPrefs.SetInt(_KEY_Num_Extra_Time, newSum);
        Save();
    }
	public int GetNumExtraTime()
	{
		return PlayerPrefs.GetInt(_KEY_Num_Extra_Time, 0);
	}

	// Currency Handling
	public void SetDiamondCurrency(int newSum)
	{
        // Writes the given sum straight to disk without changing nDiamonds; callers pass
        // nDiamonds, or nDiamonds plus debt.
        PlayerPrefs.SetInt(_KEY_NDiamonds, newSum);
        Save();
        ui.updateCurrency = true;
	}
	public int GetDiamondCurrency()
	{
        // Returns the in-memory balance, which can differ from the saved one until saveCurrency
        // runs.
        return nDiamonds;
	}
	public int GetDiamondCurrencyFromDisc()
	{
		return PlayerPrefs.GetInt(_KEY_NDiamonds, 0);
	}
	public void IncreaseCurrencyByOne()
	{
		nDiamonds += 1;
        ui.updateCurrency = true;
	}
	public void DecreaseCurrencyByOne()
	{
		nDiamonds -= 1;
        ui.updateCurrency = true;
	}
	public void saveCurrency()
	{
		SetDiamondCurrency(GetDiamondCurrency());
		Save();
	}

	// DIAMOND LOGIC WHEN PLAYER HIT DIAMONDS
	public void IncreaseDiamondsByFrame(int n)
	{
		// Runs on this manager, adding one diamond per frame for n frames; an n of zero or less
		// adds nothing.
		StartCoroutine(AddDiamondPerFrame(n));
	}
	IEnumerator AddDiamondPerFrame(int n)
	{
		for (int i = 0; i < n; i++)
		{
			IncreaseCurrencyByOne();
			yield return new WaitForEndOfFrame();
		}
		yield return null;
	}

	// DIAMOND LOGIC WHEN BUYING ITEM
	public IEnumerator PayCurrency(int n)
	{
		float t = 0; float tMax = 1F; // this part is for a smooth transation
		int desiredCurrency = nDiamonds - n; // the desired sum after buying items
		int diamonds = nDiamonds; // the orgiginal sum before buying items
		// Overwrites any earlier debt with this payment.
		debt = Mathf.Abs(n); // the debt of the money used to buy items
		// Each frame takes t times n, since diamonds - (diamonds - n) is n, and t grows as t +
		// Lerp(t, 1, 0.1). Example with 100 diamonds and n = 30: t goes 0.1, 0.29, 0.651, taking
		// 3, 9 and 20, so the count reads 97, 88, then 68; 68 is below the target of 70, so the
		// loop ends.
		while (nDiamonds >= desiredCurrency)
		{
			t += Mathf.Lerp(t, tMax, 0.1f); // lerping
			// Mathf.RoundToInt(x) as used below // gives us the part of the money to subract for each frame
			int withDrawMoney = Mathf.RoundToInt(t / tMax * (diamonds - (diamonds - n)));
			nDiamonds -= withDrawMoney;
			ui.updateCurrency = true;
			yield return null;
		}
		// The loop steps past the target, so this sets the exact result.
		nDiamonds = desiredCurrency;
		ui.updateCurrency = true;
		yield return null;
	}
	public IEnumerator RestoreCurrency(int n) // when used item(booster) is destroyed it the payback!
	{
        float t = 0; float tMax = 1F;
		int desiredCurrency = nDiamonds + n;
		int diamonds = nDiamonds;
		// Mirrors PayCurrency upward with the same step sizes and stops once the count reaches or
		// passes the target; with n = 0 it ends at once.
		while (nDiamonds < desiredCurrency)
		{
            t += Mathf.Lerp(t, tMax, 0.1f);
			int withDrawMoney = Mathf.RoundToInt(t / tMax * (diamonds - (diamonds - n)));
			nDiamonds += withDrawMoney;
			ui.updateCurrency = true;
			yield return null;
		}
		nDiamonds = desiredCurrency;
		ui.updateCurrency = true;
		// Clears the whole debt, whatever n was.
		debt = 0;
		yield return null;
	}

    // TRANSACTION LOGIC
    // DIAMONDS PAYMENTS
	public IEnumerator PayCurrency(int n, SelectBoost boost)
	{
		float t = 0; float tMax = 1F;
		int desiredCurrency = nDiamonds - n;
		int diamonds = nDiamonds;
		// Unlike the single-argument overload, this adds to the debt, so several paid boosters
		// stack up.
		debt += Mathf.Abs(n);
		while (nDiamonds >= desiredCurrency)
		{
			t += Mathf.Lerp(t, tMax, 0.1f);
			int withDrawMoney = Mathf.RoundToInt(t / tMax * (diamonds - (diamonds - n)));
			nDiamonds -= withDrawMoney;
			ui.updateCurrency = true;
			yield return null;
		}
		nDiamonds = desiredCurrency;
		ui.updateCurrency = true;
        // Clearing isWorking ends SelectBoost's waiting coroutine, which then starts the next
        // queued purchase.
        boost.isWorking = false;
		yield return null;
	}
	public IEnumerator RestoreCurrency(int n, SelectBoost boost)
	{
        float t = 0; float tMax = 1F;
		int desiredCurrency = nDiamonds + n;
		int diamonds = nDiamonds;
		while (nDiamonds < desiredCurrency)
		{
            t += Mathf.Lerp(t, tMax, 0.1f);
			int withDrawMoney = Mathf.RoundToInt(t / tMax * (diamonds - (diamonds - n)));
			nDiamonds += withDrawMoney;
			ui.updateCurrency = true;
			yield return null;
		}
		nDiamonds = desiredCurrency;
		ui.updateCurrency = true;
		debt = 0;
        // Clearing isWorking lets SelectBoost run its next queued refund.
        boost.isWorking = false;
		yield return null;
	}

    public void addCurrency(int n)
    {
        StartCoroutine(AddCurrency(n));
    }

    public IEnumerator AddCurrency(int n)
    {
		float t = 0; float tMax = 1F;
		int desiredCurrency = nDiamonds + n;
		int diamonds = nDiamonds;
		while (nDiamonds < desiredCurrency)
		{
			t += Mathf.Lerp(t, tMax, 0.1f);
			int withDrawMoney = Mathf.RoundToInt(t / tMax * (diamonds - (diamonds - n)));
			nDiamonds += withDrawMoney;
			ui.updateCurrency = true;
			yield return null;
		}
		nDiamonds = desiredCurrency;
		ui.updateCurrency = true;
		// With the debt cleared first, a later quit writes only the saved balance and adds nothing
		// back.
		debt = 0;
        instance.saveCurrency();
		yield return null;
    }

	// BOOSTER SETTINGS
	public bool hasBoughtSkullDaddy()
	{
		// Only a stored 1 counts as bought; the key defaults to 0. Each booster below uses the
		// same get and set pair under its own key, saved at once.
		bool s = PlayerPrefs.GetInt(_KEY_Skullk_Daddy, 0) == 1 ? true : false;
		return s;
	}
	public void setBoughtSkullDaddy(bool e)
	{
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Skullk_Daddy, x);
		Save();
	}

	public bool hasBoughtBisket()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Bisket, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtBisket(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Bisket, x);
        Save();
    }

	public bool hasBoughtDicey()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Dicey, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtDicey(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Dicey, x);
        Save();
    }

	public bool hasBoughtDimple()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Dimple, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtDimple(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Dimple, x);
        Save();
    }

	public bool hasBoughtDingo()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Dingo, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtDingo(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Dingo, x);
        Save();
    }

	public bool hasBoughtGoch()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Goch, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtGoch(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Goch, x);
        Save();
    }

	public bool hasBoughtJynka()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Jynka, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtJynka(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Jynka, x);
        Save();
    }

	public bool hasBoughtMrSmow()
    {
		bool s = PlayerPrefs.GetInt(_KEY_MrSmow, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtMrSmow(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_MrSmow, x);
        Save();
    }

	public bool hasBoughtMufog()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Mufog, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtMufog(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Mufog, x);
        Save();
    }

	public bool hasBoughtStenuk()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Stenuk, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtStenuk(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Stenuk, x);
        Save();
    }

	public bool hasBoughtTovrep()
    {
		bool s = PlayerPrefs.GetInt(_KEY_Tovrep, 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtTovrep(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt(_KEY_Tovrep, x);
        Save();
    }

	// Other items
	public bool hasBoughtNoAds()
    {
		// Uses a fixed key string directly instead of a static key field, so it does not depend on
		// Awake.
		bool s = PlayerPrefs.GetInt("OniomanikernsDekadens", 0) == 1 ? true : false;
		return s;
    }
    public void setBoughtNoAds(bool e)
    {
		int x = e ? 1 : 0;
		PlayerPrefs.SetInt("OniomanikernsDekadens", x);
        Save();
    }
}
