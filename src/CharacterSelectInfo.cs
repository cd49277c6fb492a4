/*
 * Component holding a character's id, name, price as text, and purchased flag.
 */
using UnityEngine;

public class CharacterSelectInfo : MonoBehaviour {	
	public string id = "NULL";
	public string name;
	public string price;
	public bool hasBought;
}
