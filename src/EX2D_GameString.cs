/*
 * Sets the sibling exSpriteFont's text once, at Start, from GameString.GetString(GameStringKey).
 */
using UnityEngine;

public class EX2D_GameString : MonoBehaviour {

	public string GameStringKey;

	void Start () {
		GetComponent<exSpriteFont>().text = GameString.GetString(GameStringKey);
	}
}
