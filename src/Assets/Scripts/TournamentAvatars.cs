/*
 * Shows one player seat of a tournament bracket: the seat can be reset to the default avatar, a
 * "-" name and the default colour with no result marker, filled with a player's avatar and name,
 * then marked with the winner colour and a result marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentAvatars : MonoBehaviour {

	public Image avatarImage;
	public Image backgroundImage;
	public Text displaynameText;
	public Sprite defaultAvatar;
	public Color defaultColor;
	public Color winnerColor;
	public GameObject winnerObject;
	public GameObject loserObject;

	// An empty seat of the bracket.
	public void ResetAvatar()
	{
		avatarImage.sprite = defaultAvatar;
		displaynameText.text = "-";
		backgroundImage.color = defaultColor;
		winnerObject.SetActive(false);
		loserObject.SetActive(false);
	}

	public void SetStatus(Sprite _avatar, string _displayname)
	{
		avatarImage.sprite = _avatar;
		displaynameText.text = _displayname;
	}

	public string GetText()
	{
		// Reads back the shown name, so a seat left by ResetAvatar reads "-".
		return displaynameText.text;
	}

	// The player won this seat's match.
	public void SetColors()
	{
		backgroundImage.color = winnerColor;
	}

	public void SetFinalStatus(bool isWinner)
	{
		// One of the two markers is always shown here, while ResetAvatar hides both.
		winnerObject.SetActive(isWinner);
		loserObject.SetActive(!isWinner);
	}
}
