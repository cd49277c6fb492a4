/*
 * Component holding one character's name, purchased flag and integer price.
 */
using UnityEngine;

public class CharacterInfo : MonoBehaviour {
	[SerializeField]
	public string name;
	[SerializeField]
	public bool hasBought;
	[SerializeField]
	public int price;

}
