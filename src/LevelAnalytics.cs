/*
 * Sends one analytics event when the level is won, carrying deaths, unpaused time in the level and
 * the tool counts. It also runs a one-time survey: each checked answer is sent, and submission is
 * saved so the survey stays hidden in later sessions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class LevelAnalytics : MonoBehaviour {

	/// <summary>
	/// Keeps the completion event to once per component lifetime.
	/// </summary>
	bool once;
	float inLevelTime;
	
	void Start () {
		// A saved value of 1 means the survey was already answered.
		if(SaveLoad.LoadInt("ShortSurvey") == 1)
		{
			HideCanvas();
		}
	}
	
	void Update () {
		if(PointSystem.instance != null)
		{
			if(PointSystem.instance.won && !once)
			{
				// The scene index goes into the event name. For example, index 3 gives "Level: 3
				// completed".
				string name = "Level: " + GameManager.instance.currentSceneIndex +" completed";
				Analytics.CustomEvent(name, new Dictionary<string, object>
				{
					{ "Death count", GameManager.instance.deathCount },
					{ "Time spent", inLevelTime },
					{ "Small Bomb amount", ToolAmountTracker.instance.smallBombAmount },
					{ "Medium Bomb amount", ToolAmountTracker.instance.mediumBombAmount },
					{ "Large Bomb amount", ToolAmountTracker.instance.largeBombAmount },
					{ "Hab amount", ToolAmountTracker.instance.habAmount },
					{ "Grapple amount", ToolAmountTracker.instance.grappleAmount },
					{ "Support pole amount", ToolAmountTracker.instance.supportAmount },
					{ "Warp zone amount", ToolAmountTracker.instance.warpZoneAmount }
				});
				once = true;
			}

			if(!GameManager.instance.isPaused)
			{
				inLevelTime += Time.deltaTime;
			}
		}
	}

	public void SurveySubmission()
	{
		// Each checked toggle sends its own "Survey" event with its label text.
		Toggle[] toggles = GetComponentsInChildren<Toggle>();
		foreach (Toggle toggle in toggles)
		{
			if(toggle.isOn == true)
			{
				print(toggle.transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>().text);
				Analytics.CustomEvent("Survey", new Dictionary<string, object>
				{
					{ "Answer", toggle.transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>().text }
				});
			}
		}
		SaveLoad.SaveInt("ShortSurvey", 1);
		HideCanvas();
	}

	void HideCanvas()
	{
		// The survey is hidden by transparency and by blocking input. The object stays active.
		GetComponent<CanvasGroup>().alpha = 0;
		GetComponent<CanvasGroup>().interactable = false;
		GetComponent<CanvasGroup>().blocksRaycasts = false;
	}
}
