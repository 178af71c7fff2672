using UnityEngine;
using TMPro;

/// <summary>
/// Single instance that shows short warnings, and a feedback line for the frames in which
/// ShowFeedback is called.
/// </summary>
public class FeedbackManager : MonoBehaviour
{
    public static FeedbackManager instance = null;

    [SerializeField]
    TextMeshProUGUI warningText;
    [SerializeField]
    TextMeshProUGUI feedbackText;
    public float warningDuration = 2f;

    [HideInInspector]
    public string message;

    bool showFeedback;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
        warningText.gameObject.SetActive(false);
        feedbackText.gameObject.SetActive(false);
    }

    /// <summary>
    /// A new warning replaces the one shown and restarts its time.
    /// </summary>
    public void SpawnWarning(string text)
    {
        warningText.text = text;
        warningText.gameObject.SetActive(true);
        CancelInvoke("HideWarning");
        Invoke("HideWarning", warningDuration);
    }

    void HideWarning()
    {
        warningText.gameObject.SetActive(false);
    }

    public void ShowFeedback()
    {
        showFeedback = true;
    }

    void LateUpdate()
    {
        feedbackText.text = message;
        feedbackText.gameObject.SetActive(showFeedback);
        showFeedback = false;
    }
}
