/*
 * Fills the "High" child text once at start with the endless best level and score, with the score
 * padded to six digits (4200 becomes 004200).
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScores : MonoBehaviour 
{
	void Start()
	{
		GameObject high = gameObject.transform.Find("High").gameObject;

		high.GetComponent<Text>().text = "BEST SCORE:\nLVL " + SaveManager.Instance.GetHighLvlEndless() + " - " + SaveManager.Instance.GetHighScoreEndless().ToString("D6");
	}

	void Update()
	{

	}
}
