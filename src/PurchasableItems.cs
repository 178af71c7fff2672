/*
 * Shop button for one hat. It shows the hat's price and tracks purchase through a PlayerPrefs key
 * made of itemSavePrefix plus the hat index. It disables itself while the hat is unaffordable and
 * unbought. Clicking an unbought item spawns a confirmation canvas pointed back at this item.
 * Clicking a bought item plays a random equip sound and hands the prefab to the customization
 * panel to wear.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PurchasableItems : MonoBehaviour
{
    private Button thisButton;

    private bool isPurchased;

    [SerializeField] private string itemSavePrefix;

    [SerializeField] private GameObject itemPrefab;

    [SerializeField] private CustomizationMenu panel;

    [SerializeField] private string itemNameToDisplay;

    [SerializeField] private int costForThisItem = 50;

    [SerializeField] private GameObject confirmationCanvas;

    [SerializeField] private AudioClip buySound;

    [SerializeField] private AudioClip[] equipSounds;

    private void Awake()
    {
        // The label comes from the first child TextMeshProUGUI; a cost of 50 shows "50 MD".
        GetComponentInChildren<TextMeshProUGUI>().text = costForThisItem + " MD";
        thisButton = GetComponent<Button>();

        // Only the key's existence matters here, and child 0 is shown only while the item is
        // unbought.
        if (PlayerPrefs.HasKey(itemSavePrefix + itemPrefab.GetComponent<HatsSetup>().hatIndex.ToString()))
        {
            isPurchased = true;
            transform.GetChild(0).gameObject.SetActive(false);
        }          
        else
            transform.GetChild(0).gameObject.SetActive(true);
    }

    private void Update()
    {
        // With a cost of 50 and 40 MetaData, an unbought item is locked, but a bought item stays
        // clickable so it can still be equipped.
        if (ProgressManager.instance.metaData < costForThisItem)
        {
            if (!isPurchased)
                thisButton.interactable = false;
        }
        else
            thisButton.interactable = true;
    }

    public void ClickOnItem()
    {
        if(!isPurchased)
        {
            GameObject gb = Instantiate(confirmationCanvas);
            gb.GetComponent<ConfirmationCanvas>().receiver = this;
        }
        else
        {
            EquipItem();
        }
    }

    private void BuyItem()
    {
        //Sound
        AudioManager.instance.PlaySound(buySound);

        //Bought
        isPurchased = true;

        //Pay
        ProgressManager.instance.metaData -= costForThisItem;
        // The new balance is saved right after deducting, so a restart keeps the payment.
        SaveLoad.SaveInt("MetaData", ProgressManager.instance.metaData);

        //Saving bought Item
        SaveLoad.SaveString(itemSavePrefix + itemPrefab.GetComponent<HatsSetup>().hatIndex.ToString(), "bought");

        transform.GetChild(0).gameObject.SetActive(false);
    }

    private void Yes()
    {
        BuyItem();
    }

    private void No()
    {
        Debug.Log("Canceled");
    }

    private void EquipItem()
    {
        //Sound
        int i = Random.Range(0, equipSounds.Length);
        AudioManager.instance.PlaySound(equipSounds[i]);

        //Equip
        panel.ChangeHat(itemPrefab);
    }
}
