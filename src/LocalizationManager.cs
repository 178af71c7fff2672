using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Single instance holding the texts of the current language, read from StreamingAssets.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance = null;

    public Dictionary<string, string> localizedText = new Dictionary<string, string>();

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
    }

    /// <summary>
    /// Replaces the table with the items of that file. A missing file leaves the table empty.
    /// </summary>
    public void LoadLocalizedText(string fileName)
    {
        localizedText.Clear();
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName);
        if (File.Exists(filePath))
        {
            LocalizationData data = JsonUtility.FromJson<LocalizationData>(File.ReadAllText(filePath));
            foreach (LocalizationItem item in data.items)
            {
                localizedText[item.key] = item.value;
            }
        }
    }
}
