/*
 * Builds a tool help screen. Awake finds the name, video and description UI by object name. Start
 * then adds one button per unlocked tool, with its sprite and a click listener that calls
 * ChangeTutorial. The SmallBomb entry is shown first. ChangeTutorial swaps the texts and the clip,
 * then restarts PlayVideoLoop by stopping its coroutines and calling its Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.Video;

public class ToolsHelp : MonoBehaviour
{
    [SerializeField] GameObject toolsHelpPrefab;
    Transform panelWithAllTools;
    TextMeshProUGUI toolNameText;
    VideoPlayer videoPlayer;
    TextMeshProUGUI description;

    void Awake()
    {
        panelWithAllTools = GameObject.Find("Panel With all tools").transform;
        toolNameText = GameObject.Find("_ToolName").GetComponent<TextMeshProUGUI>();
        videoPlayer = GameObject.Find("_Video").GetComponent<VideoPlayer>();
        description = GameObject.Find("_Description").GetComponent<TextMeshProUGUI>();
    }
    void Start()
    {
        foreach (var tool in ToolManager.instance.unlockedTools)
        {
            GameObject toolButton = Instantiate(toolsHelpPrefab, panelWithAllTools);
            //Sprite
            toolButton.transform.GetChild(0).GetComponent<Image>().sprite = tool.sprite;
            //Change Tutorials
            toolButton.GetComponent<Button>().onClick.AddListener(() => { ChangeTutorial(tool); } );

            if( tool.type == Tool.ToolTypes.SmallBomb)
            {
            ChangeTutorial(tool);
            }
        }




    }

    public void Back()
    {
        Destroy(gameObject);
    }
    public void ChangeTutorial(Tool tool)
    {
        toolNameText.text = tool.iconName;
        videoPlayer.clip = tool.video;
        description.text = tool.description;
        // Stopping coroutines first keeps an earlier loop from running beside the new one.
        videoPlayer.GetComponent<PlayVideoLoop>().StopAllCoroutines();
        videoPlayer.GetComponent<PlayVideoLoop>().Start();

    }

}
