using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Singleton holding the panels and the button handlers; the scene sets its fields.
/// </summary>
public class UI : MonoBehaviour
{
    public static UI instance = null;

    public GameObject menuPanel;
    public GameObject menuContainerPanel;
    public GameObject _CharacterSelectPanel;
    public GameObject InGamePanel;
    public GameObject ChooseBoosterPanel;
    public GameObject PreGameOverPanel;
    public GameObject GameOverPanel; // holds a GameOverUI
    public GameObject UniversalCurrencyPanel;
    public GameObject UniversalSideBannerPanel;
    public GameObject btnNoThanks;
    public GameObject[] CharPreviews; // one a skin, in the order of GameManager.playerSkins
    public SelectBoost boostItems;
    public TextMeshProUGUI currencyText; // the diamond count

    public bool updateCurrency;
    public bool notEnoughtCurrencyLock;
    int continueOffers; // a later offer outlasts the earlier ones

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (updateCurrency)
        {
            currencyText.text = PlayerDataManager.instance.GetDiamondCurrency().ToString();
            updateCurrency = false;
        }
    }

    /// <summary>
    /// Hides the panel of the state being left.
    /// </summary>
    public void disableMenu(State s)
    {
        switch (s)
        {
            case State.Menu:
                menuPanel.SetActive(false);
                break;
            case State.CharacterSelect:
                _CharacterSelectPanel.SetActive(false);
                break;
            case State.PrepareToPlay:
                ChooseBoosterPanel.SetActive(false);
                break;
            case State.Play:
                InGamePanel.SetActive(false);
                break;
            case State.PreGameover:
                PreGameOverPanel.SetActive(false);
                break;
            case State.GameOver:
                GameOverPanel.SetActive(false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A saved no-ads purchase keeps the side banner off.
    /// </summary>
    public void activateSideAdBanner(bool show)
    {
        UniversalSideBannerPanel.SetActive(show && !InAppManager.instance.hasBoughtNoAds);
    }

    /// <summary>
    /// The continue offer stays for t seconds, "no thanks" shows after 2 s; untaken, it is declined.
    /// </summary>
    public IEnumerator AllowContinueFor(float t)
    {
        int offer = ++continueOffers;
        yield return new WaitForSeconds(2f);
        btnNoThanks.SetActive(true);
        yield return new WaitForSeconds(t - 2f);
        if (offer == continueOffers && GameManager.instance.GetState().Equals(State.GameOver) && !GameManager.instance.useExtraTime)
        {
            btn_NoThanksGameOver();
        }
    }

    public IEnumerator notEnoughCurrency(SelectBoost boost)
    {
        notEnoughtCurrencyLock = true;
        yield return new WaitForSeconds(1f);
        boost.isWorking = false;
        notEnoughtCurrencyLock = false;
    }

    /// <summary>
    /// The continue ad was watched to the end: the round resumes from the RestoreState taken when
    /// the ball fell, and landing starts play again.
    /// </summary>
    public void continuePlaying_success()
    {
        GameManager gm = GameManager.instance;
        Player player = gm.player;
        RestoreState state = player._state;

        gm.fScore = state.score;
        if (state.boostSpeed)
        {
            player.movementSpeed = 2.75f;
            player.activateSpeedParticleBoost();
        }
        if (state.boostTimer)
        {
            gm.explosionTime = gm.standardExplosionTime + gm.explosionBoostIncreaser;
        }
        if (state.boostRubic)
        {
            gm._Prob_RubicType = 0.2f;
        }
        gm.useExtraTime = true;

        Vector3 last = state._ground.transform.position;
        Grid.SharedInstance.SpawnOneGroundInAllDirections(last);
        player.transform.position = new Vector3(last.x, player.startHeight, last.z);
        gm.mainCam.GetComponent<LookAt>().CenterCamera();
        player.MakePlayerFallTowardsGrid();
    }

    public void btn_Play()
    {
        GameManager.instance.ChangeState(State.PrepareToPlay);
    }

    public void btn_Go()
    {
        GameManager.instance.ChangeState(State.PrepareToPlay2);
    }

    public void btn_Home()
    {
        GameManager.instance.ChangeState(State.Menu);
    }

    public void btn_FromCharacterSelectToMenu()
    {
        GameManager.instance.ChangeState(State.Menu);
    }

    public void btn_FromMenuToCharacterSelect()
    {
        GameManager.instance.ChangeState(State.CharacterSelect);
    }

    public void btn_FromStore2ToStore()
    {
        GameManager.instance.ChangeState(State.CharacterSelect);
    }

    public void btn_FromStore2ToMenu()
    {
        _CharacterSelectPanel.SetActive(false);
        menuContainerPanel.SetActive(true);
    }

    public void btn_NoThanksGameOver()
    {
        GameOverPanel.GetComponent<GameOverUI>().ActivateScene(1);
        BackButton.instance.setState(BackButtonStates.GameOVER2);
    }

    public void btn_NextCharacter()
    {
        ShowCharacter(GameManager.instance.CharChangeNext());
    }

    public void btn_PrevCharacter()
    {
        ShowCharacter(GameManager.instance.CharChangePrev());
    }

    void ShowCharacter(int previous)
    {
        int i = GameManager.instance.playerIndex;
        CharPreviews[previous].SetActive(false);
        CharPreviews[i].SetActive(true);
        GameManager.instance.updateCharacter(i);
        _CharacterSelectPanel.GetComponent<CharacterStoreController>().charName.text = GameManager.instance.currPlayer.GetComponent<CharacterInfo>().name;
    }

    /// <summary>
    /// A Unity button passes an int: 1 to 3 the diamond offers, 4 the continue.
    /// </summary>
    public void btn_WatchRewardAd(int reward)
    {
        AdManager.instance.showReward((RewardAdReward)reward);
    }
}
