/*
 * Persistent singleton that turns the Android back key into UI navigation, based on a screen state
 * that other code sets through setState. Each Escape release runs updateState, which calls the UI
 * action for the current screen and, for some screens, moves to the next state itself.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{
    public static BackButton instance = null;
    /// <summary>
    /// Starts at HOME in Awake; other scripts move it as screens change.
    /// </summary>
    public BackButtonStates state;

    // Use this for initialization
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
        state = BackButtonStates.HOME;
    }

    // Update is called once per frame
    public void Update()
    {
        // Only Android reacts; on other platforms the key is ignored.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
        {
            updateState();
        }
    }

    public void setState(BackButtonStates newState)
    {
        this.state = newState;
    }

    public void updateState()
    {
        // BOOSTER and INGAME do nothing. STORE and CharacterSelect call their UI action but leave
        // the state unchanged.
        switch (state)
        {
            case BackButtonStates.HOME:
                return;
            case BackButtonStates.PRESTORE:
                UI.instance.btn_FromStore2ToMenu();
                state = BackButtonStates.HOME;
                break;
            case BackButtonStates.STORE:
                UI.instance.btn_FromStore2ToStore();
                break;
            case BackButtonStates.BOOSTER:
                state = BackButtonStates.BOOSTER;
                break;
            case BackButtonStates.INGAME:
                state = BackButtonStates.INGAME;
                break;
            // Game over takes two presses: the first declines the continue offer and moves to
            // GameOVER2, the second returns home.
            case BackButtonStates.GAMEOVER1:
                UI.instance.btn_NoThanksGameOver();
                state = BackButtonStates.GameOVER2;
                break;
            case BackButtonStates.GameOVER2:
                UI.instance.btn_Home();
                state = BackButtonStates.HOME;
                break;
            case BackButtonStates.CharacterSelect:
                UI.instance.btn_FromCharacterSelectToMenu();
                break;
            default:
                // Any value not listed above throws.
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
