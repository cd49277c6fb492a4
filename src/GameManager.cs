using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Singleton kept across scene loads; other scripts reach it through GameManager.instance.
/// </summary>
public class GameManager : MonoBehaviour {
	//Singleton
	public static GameManager instance = null;

	//player variables
	public GameObject[] playerSkins; //the player skins in the prefabs of the scene
	public GameObject currPlayer;	//the current player, that is visible
	public int playerIndex;			//index of the current player
	public int _LastPlayerIndex;	//index of the last used player	

    //Player Script
    public Player player; //the script 

	public State gameState = State.Menu;

	//UI
	public UI ui;
	public Camera mainCam;
	public TextMeshProUGUI score;
	public TextMeshProUGUI GO_score;	//out of game, gameOverScore
    public TextMeshProUGUI multiplierText;
   	public float scoreScaler = 0.001f;
    public float fScore;
    private float comboTimer = 0f;
    public float comboMultiplier = 1f;
	public TextMeshProUGUI bestScore;	

    //Ingame Score - var.
    public int nPlays;


    //probabilities
    public float _Prob_RubicType = 0.2f; //0.2f
	public float _Prob_SpawnCoin = 0.33f;

    // explosion boost
    public int explosionBoostIncreaser = 3; //EXTRA TIME - Booster Item
	public int explosionTime = 8;			//factor of explosion time
	public int standardExplosionTime = 8;	//Standard Explosion time

	public Color32 groundInDangerColor;


	/// Ads Continue Feature
	public bool useExtraTime; //Set after video ad finishes
	public int _LowCapContinue;

    /// <summary>
    /// A second instance destroys itself; DontDestroyOnLoad still runs on it, but it is already
    /// queued for destruction.
    /// </summary>
    void Awake () {
		if (instance == null) {
			instance = this;
		} else if (instance != this)
			Destroy (gameObject); 

		DontDestroyOnLoad (gameObject);
	}

	// Use this for initialization
	void Start () {
		RenderSettings ();

		nPlays = 0;
        useExtraTime = false;

        updateCharacter (PlayerDataManager.instance.GetPlayerSkinIndex());

        StartCoroutine(this.MonitorScore());
    }	//EXTERNAL SCRIPTS USE GameManager.instance reference
	
	// Update is called once per frame
	void Update () {

		if(Input.GetKeyDown(KeyCode.F2) || Input.GetMouseButtonDown(1)) {
				// Time.deltaTime makes the file name differ between captures only by chance; equal
				// values overwrite.
				string fileName = "Privira_img_" + Time.deltaTime + ".png";
				ScreenCapture.CaptureScreenshot(fileName);
				Debug.LogError(fileName);
				Debug.Break();
		}
	}


	/// <summary>
	/// Refreshes the score label once per frame, only while in Play; the coroutine never ends.
	/// </summary>
	public IEnumerator MonitorScore() {
		while(true) {
			if(gameState.Equals(State.Play)) {
				int roundedScore = Mathf.RoundToInt(fScore);
				score.text = roundedScore.ToString();
			}
			yield return new WaitForEndOfFrame();
		}
	}


	/* Get EVENTS FROM ANYWHERE ChangeState (State.NewState); */
	public void ChangeState(State newState) {

        // Kept so later branches can act differently depending on the state being left.
        State saveStateOfPrevious = this.gameState;

		// Must run before gameState is overwritten so the panel of the old state is the one
		// disabled.
		ui.disableMenu (gameState);
		this.gameState = newState;

        

		if (newState.Equals (State.CharacterSelect)) {
			ui._CharacterSelectPanel.SetActive (true);

            //Device the character to be selected
            int nCurrPlayer = PlayerDataManager.instance.GetPlayerSkinIndex();
            GameObject preview = UI.instance.CharPreviews[nCurrPlayer];
            preview.SetActive(true);

            UI.instance.UniversalCurrencyPanel.SetActive(false);
            UI.instance.menuContainerPanel.SetActive(false);

            BackButton.instance.setState(BackButtonStates.CharacterSelect);
        }
        else 
        {
            ui._CharacterSelectPanel.SetActive(false);
            UI.instance.menuContainerPanel.SetActive(true);
        }
		
		
		if (newState.Equals (State.Play)) {
			//After activating explosion
			if (!this.ui.InGamePanel.activeSelf) {
				this.ui.InGamePanel.SetActive (true);
			}
            player.Play();
																
            comboMultiplier = 1f;
            


			nPlays += 1; //Keep record of how many times player has played

            BackButton.instance.setState(BackButtonStates.INGAME);
        }

		if (newState.Equals (State.PrepareToPlay)) {

            score.text = string.Empty;

			explosionTime = standardExplosionTime; //IF NOT speed power, set to default

            
            this.ui.ChooseBoosterPanel.SetActive (true);
			this.ui.boostItems.ClearSelected ();

            //create reset to facilitate restart menu option
            player.Reset ();

            // Skips the first run (nPlays 0); with an interval of 3, runs 3, 6, 9 trigger an
            // interstitial.
            if(nPlays > 0 && nPlays % AdManager.instance.PLAY_INTERSTITIAL_EVERY_PLAYS == 0) {
                AdManager.instance.showInterstitial();
            }

            // Coming back from GameOver leaves the banner as it is.
            if((ui.UniversalSideBannerPanel.activeSelf == false) && saveStateOfPrevious != State.GameOver) {
                ui.activateSideAdBanner(true);        // Check if this causes lag
            }


            UI.instance.UniversalCurrencyPanel.SetActive(true);
            BackButton.instance.setState(BackButtonStates.BOOSTER);

        }

		if (newState.Equals (State.PrepareToPlay2)) {

            ui.activateSideAdBanner(false);



            // activate boost factor for extra time and activate extra special effects
            ArrayList selectedItemBoost = this.ui.boostItems.items;
			foreach (_SelectedBoost item in selectedItemBoost) {
				if (item.isOccupied) {
					switch (item.item.type) {
						case BoosterType.ExtraTime: //EXTRA TIME
							explosionTime += this.explosionBoostIncreaser;
                            break;
						case BoosterType.SpawnSpecials: //SPECIALS SPAWN RATE
							this._Prob_RubicType = 0.2f;
							break;
						case BoosterType.Turbo: //TURBO SPEED
                            player.movementSpeed = 2.75f; //Originally 2f
                            player.activateSpeedParticleBoost();
                            break;
						case BoosterType.None: //No boost
							break;	
					default:
						break;
					}
				}
			}
            BackButton.instance.setState(BackButtonStates.INGAME);
		}
            
		if (newState.Equals (State.PreGameover)) {
			ui.PreGameOverPanel.SetActive(true);
		}
		
		if (newState.Equals (State.GameOver)) {
			ui.GameOverPanel.SetActive(true);

            //Standard Play - Not from choose return
           	UI.instance.btnNoThanks.SetActive(false);

            //Reset back finally - to prevent collision issues
            player.Reset();
			mainCam.GetComponent<LookAt> ().ResetCamera ();

			// Rounded before fScore is reset so the saved best score, the shown score and the
			// continue check use the same value.
			int roundedScore = Mathf.RoundToInt(fScore);

            //Save BestScore
            PlayerDataManager.instance.CompareBestScore (roundedScore);
            bestScore.text = "Best: " + PlayerDataManager.instance.LoadNewBestScore().ToString (); 

            GO_score.text = roundedScore.ToString();

            fScore = 0;
			// Zero, not 1; Play sets it back to 1 before the next run.
			comboMultiplier = 0;
			score.text = roundedScore.ToString ();
			useExtraTime = false;	//reset the extra-time logic available to, whereby player watches an ad to gain extra time

			//Set whether Ads can be activated or not
			if(roundedScore >= _LowCapContinue) {
				ui.GameOverPanel.GetComponent<GameOverUI>().ActivateScene(0);
				StartCoroutine(ui.AllowContinueFor(10f));
                BackButton.instance.setState(BackButtonStates.GAMEOVER1);
            }
			else {
				ui.GameOverPanel.GetComponent<GameOverUI>().ActivateScene(1);
                BackButton.instance.setState(BackButtonStates.GameOVER2);
            }

			//reset spawn rate of specials
			_Prob_RubicType = 0f;

			//Reset player speed
			player.movementSpeed = 2.0f;
							
		}

		if (newState.Equals (State.Menu)) {
			ui.menuPanel.SetActive(true);

            if (saveStateOfPrevious != State.GameOver)
            {
                ObjectPooler.SharedInstance.inactivateAll();
                Grid.SharedInstance.spawnMap();
                ui.activateSideAdBanner(true);        // Check if this causes lag

                if (saveStateOfPrevious == State.CharacterSelect)
                {
                    BackButton.instance.setState(BackButtonStates.PRESTORE);
                }
                else
                {
                    BackButton.instance.setState(BackButtonStates.HOME);
                }
            }
            else {
				ObjectPooler.SharedInstance.inactivateAll();
				Grid.SharedInstance.spawnMap();

                BackButton.instance.setState(BackButtonStates.HOME);
            }
            

            UI.instance.UniversalCurrencyPanel.SetActive(false);

        }

        // Every state change clears the debt and saves currency and player data, whatever the new
        // state.
        PlayerDataManager.instance.debt = 0;
        PlayerDataManager.instance.saveCurrency();
        PlayerDataManager.instance.Save();
	}

	public State GetState() {
		return this.gameState;
	}

	public int getScore() {
		// Truncates, while the labels round; 4.6 gives 4 here and 5 on screen.
		return (int)this.fScore;
	}

	public void increaseMultiplier() { //Invoked by death drop of rubic
		this.comboMultiplier += 1f;
        multiplierText.text = Mathf.RoundToInt(comboMultiplier).ToString() + "x";
    }

	public void IncreaseScore() { //Invoked by death drop of rubic
		this.fScore += 1;
	}

	public void IncreaseScore(int n) { //Invoked by death drop of rubic
		this.fScore += n;
	}

	public int GetMultiplier() { //Invoked by death drop of rubic
		return Mathf.RoundToInt(this.comboMultiplier);
	}


	/// <summary>
	/// First active skin wins; if none is active, index 0 is returned.
	/// </summary>
	public int findLastUsedIndex() {
		/*Locate the last activated player (returns)*/
		for (int i = 0; i < playerSkins.Length; i++) {
			if (playerSkins [i].activeSelf) {
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Indexes out of range are ignored, leaving player and currPlayer as they were.
	/// </summary>
	public void ChangeCharacterTo(int i) {
		/*Receive index of player set and change character*/
		if (i >= 0 && i < playerSkins.Length) {
			for (int j = 0; j < playerSkins.Length; j++) {
				if (j == i)
					continue;
				playerSkins [j].SetActive (false);
			}
			playerIndex = i;
			currPlayer = playerSkins [i];
			currPlayer.SetActive (true);
			player = currPlayer.GetComponent<Player> ();
		}
	}

	/// <summary>
	/// Wraps to 0 after the last skin and returns the previous index; it only moves playerIndex and
	/// activates nothing.
	/// </summary>
	public int CharChangeNext() {
		int tmpPrev = playerIndex, tmpNext = 0;
		if (tmpPrev < playerSkins.Length - 1) {
			tmpNext = tmpPrev + 1;
		}
		playerIndex = tmpNext;
		return tmpPrev;
	}

	/// <summary>
	/// Wraps from 0 to the last skin; with 4 skins, index 0 becomes 3.
	/// </summary>
	public int CharChangePrev() {
		int tmpPrev = playerIndex, tmpNext = playerIndex;
			tmpNext--;
		if (tmpNext < 0) {
			tmpNext = playerSkins.Length - 1;
		}
		playerIndex = tmpNext;
		return tmpPrev;
	}

	public GameObject GetCurrentPlayer() {
		return this.currPlayer;
	}


	public void RenderSettings() {
		Application.targetFrameRate = 60;
	}

    /// <summary>
    /// ChangeCharacterTo must run first so player points at the new skin before Grid and the camera
    /// take it.
    /// </summary>
    public void updateCharacter(int i)
    {
        ChangeCharacterTo(i);
        Grid.SharedInstance.SetPlayerRef(player);
        mainCam.gameObject.GetComponent<LookAt>().SetLookAt(player.transform);
        PlayerDataManager.instance.SetPlayerSkin(i); //PlayerPrefs change
    }
}
