using System.Collections;
using UnityEngine;
using TMPro;
public class CharacterStoreController : MonoBehaviour {
    private PlayerDataManager pdManager;
    public TextMeshProUGUI charName;
	[SerializeField]
	public ArrayList characters;
	public GameObject selectedChar;
	public CharacterInfo selectedInfo;

	public string selectedName;

	// Use this for initialization
	void Start () {
        pdManager = PlayerDataManager.instance;

        charName.text = string.Empty;

        characters = new ArrayList ();
		GameObject[] temp;
		temp = GameObject.FindGameObjectsWithTag ("Player");
		foreach (GameObject c in temp) {				//Find all character objects
			characters.Add (c);							//Add them to ArrayList
		}
		selectedChar = null;							//Make it null to prepare for concretization
		selectedName = pdManager.GetPlayerSkinName();			//load the last selected
		// An empty saved name falls back to the first tagged object; the order from
		// FindGameObjectsWithTag is not guaranteed, so the default can vary.
		if (selectedName.Length > 0) {                 //if it has been selected before

			/*Find string-existance in character lists*/
			foreach (GameObject c in characters) {
				CharacterInfo tmp = c.GetComponent<CharacterInfo>();
				// Compares CharacterInfo.name exactly, case-sensitive, against the saved skin
				// name.
				if (tmp.name.Equals (selectedName)) {
					selectedChar = c;
					selectedInfo = tmp;
					selectedName = selectedInfo.name;
					break;
				}
			}

			/*If the character-string given cannot be found, then give the default(which is the first character in the list)*/
			if (selectedChar == null) {
				selectedChar = characters[0] as GameObject;
				selectedInfo = selectedChar.GetComponent<CharacterInfo> ();				
				selectedName = selectedInfo.name;
			}

		}else{ //if there is no selection for the character (if it is empty)
			
			selectedChar = characters[0] as GameObject;
			selectedInfo = selectedChar.GetComponent<CharacterInfo> ();				
			selectedName = selectedInfo.name;
		}

		/*Deactivate all character-objects except the one that was selected*/
		if (selectedName.Length > 0) {
			foreach (GameObject c in characters) {
				CharacterInfo tmp = c.GetComponent<CharacterInfo>();
				if (!tmp.name.Equals (selectedName)) {
					c.SetActive (false);
				}
			}
            charName.text = selectedName;
        }

    }

	//Get Character object with index n
	public CharacterInfo getInfo(int index) {
		if (index < characters.Count) {
			return (characters [index] as GameObject).GetComponent<CharacterInfo> ();
		} else {
			return null;
		}
	}

	public void onBtn_Back() {
		UI.instance.btn_FromCharacterSelectToMenu();
	}

}
