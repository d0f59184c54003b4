/*
 * Runs the shop screen. It reads the catalogue once from an XML resource into a static shared by
 * every caller, and lays out item widgets in three columns grouped under a header per item type.
 * Selecting an item previews it on the player through a copy of the saved appearance, then sets
 * the buy button's label and state. OnBuy acts on that state. OnEnable and OnDisable switch the
 * player between the preview and the saved appearance. Init must finish before a selection,
 * because it finds the player and picks the default item.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using Prime31;

public class ShopScreen : MonoBehaviour
{
    //
    // Enums
    //
    private enum BuyButtonState
    {
        owned,
        worn,
        nowOwned
    }

    //
    // Private properties
    //
    private bool isInit = false;
    /// <summary>
    /// Static, so the XML is parsed at most once and is shared by every ShopScreen and by
    /// GetShopMeta callers.
    /// </summary>
    private static ShopMeta shopMeta = null;
    private BuyButtonState buyButtonState;
    private ShopItem currentItem;
    /// <summary>
    /// Preview appearance rebuilt on each selection. It only reaches the account when OnBuy runs in
    /// the owned state.
    /// </summary>
    private PlayerAppearanceMeta playerAppearanceMeta = null;

    //
    // Ui Items
    //
    
    public GameObject shopBackground = null;
    public UIWidget shopTableContainer = null;
    public UILabel descriptionLabel = null;
    public PlayerController player = null;
    public UIPanel shopPanel;
    public UIButton buyButton = null;
    public UILabel buyButtonTitleLabel = null;
    public UILabel buyButtonTitleCenterLabel = null;
    public UILabel buyButtonPriceLabel = null;
    public UISprite buyButtonRealMoneyIcon = null;
    public UISprite buyButtonVirtualMoneyIcon = null;
    
    // offsets
    private int[] xOffset = new int[]
    {
        -365,
        0,
        365
    };
    /// <summary>
    /// Vertical cursor moved downward while the table is built. It relies on BuildShopTable running
    /// once.
    /// </summary>
    private int yStartPos = 730;
    private int yIncrement = 10;
    private int ySize = 360;
    private Vector2 itemSize = Vector3.zero;

    //
    // Private methods
    //
    private static void LoadShopData()
    {
        // Lazy load. If the resource is missing, asset is null and reading asset.text throws.
        if (shopMeta == null)
        {
            TextAsset asset = (TextAsset)Resources.Load("Shop/ShopData", typeof (TextAsset));
                
            XmlSerializer serializer = new XmlSerializer(typeof(ShopMeta));
                
            shopMeta = (ShopMeta)serializer.Deserialize(new StringReader(asset.text));
        }
    }

    //
    // Public methods
    //
    public static ShopMeta GetShopMeta()
	{
        LoadShopData();
        return shopMeta;
	}

    private void Init()
    {
        // OnEnable runs on every opening, but the table is built and the player looked up only the
        // first time.
        if (isInit) return;
        isInit = true;
        LoadShopData();
        BuildShopTable();
        InitPlayer();
        
        CloudSaveWarning();
    }

    private void CloudSaveWarning()
    {
        // Asks only when the player is not signed in to Play Game Services. Yes starts
        // authentication, and both answers close the dialog.
        if (!PlayGameServices.isSignedIn())
        {
            ScreenController.Instance().ShowDialogScreen(true, I18n.GetString("ui.dialog.save_cloud_warning"),
                I18n.GetString("ui.dialog.yes"), I18n.GetString("ui.dialog.no"),
                ()=>
                {
                    PlayGameServices.authenticate();
                    ScreenController.Instance().HideDialogScreen();
                },
                ()=>
                {
                    ScreenController.Instance().HideDialogScreen();
                },
                DialogScreen.WindowButtonNumber.two
            );
        }
    }

    void OnEnable()
    {
        Init();

        foreach (UIDragObject scrollView in GetComponentsInChildren<UIDragObject>())
            scrollView.contentRect = null;
        
        shopBackground.SetActive(true);
        
        // Null on the first opening, before any selection. On later openings it restores the
        // preview that OnDisable replaced with the saved appearance.
        if (playerAppearanceMeta != null)
        {
            player.CurrentAppearance.ApplyAppearance(playerAppearanceMeta);
        }
        
        if (currentItem != null)
        {
            // little hack, need this to make sure the player weapon has been equiped
            StartCoroutine(Actions.DelayCall(() =>
            {
                currentItem.OnSelected();
            }, 0.1f));
        }

        GameAnalytics.LogShopOpened();
        // Re-selects the current item. Here item equals currentItem, so OnDeselected runs on that
        // same item before it is reselected.
        OnItemSelected(currentItem);
    }

    void OnDisable()
    {
        // Puts back the saved uniform and appearance so previews never stay visible outside the
        // shop.
        player.SetAppearance(Account.PlayerAppearance.uniform);
        player.CurrentAppearance.ApplyAppearance(Account.PlayerAppearance);
        shopBackground.SetActive(false);
    }
    
    private void InitPlayer()
    {
        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
    }

    private void BuildShopTable()
    {
        // Slot index. Its value % 3 gives the column, and a new section rounds it up to the next
        // multiple of 3.
        int counter = 0;

        
        ShopItemData.ItemType itemTypeForSection = ShopItemData.ItemType.none;

        foreach (ShopItemData data in shopMeta.shopItemData)
        {
            GameObject item = Instantiate(Resources.Load("Screens/ShopItem")) as GameObject;

            // A new row starts when the item type changes or every third item. Here only the gap
            // is added and the item size is recorded for the background collider.
            if (itemTypeForSection != data.itemType || counter % 3 == 0 && counter != 0)
            {
                yStartPos -= yIncrement;
                itemSize = item.GetComponent<UIWidget>().localSize; //item start
            }

            if (itemTypeForSection != data.itemType)
            {
                GameObject line = Instantiate(Resources.Load("Screens/ShopLine")) as GameObject;
                line.GetComponentInChildren<UILabel>().text = I18n.GetString(string.Format("ui.shop.itemtype.{0}", data.itemType.ToString()));
                line.transform.parent = shopTableContainer.transform;
                line.transform.localPosition = new Vector3(0, yStartPos - line.GetComponent<UIWidget>().localSize.y / 2f);
                line.transform.localScale = Vector3.one;
                // Rounds up to the next row start: 4 becomes 6, and 3 becomes 6. The result is
                // always a positive multiple of 3, so the check below then fires for the section's
                // first item.
                counter += 3 - counter % 3;
                yStartPos -= (int) line.GetComponent<UIWidget>().localSize.y + yIncrement;
            
                itemTypeForSection = data.itemType;
            }
            
            // An item's centre sits half a height above the cursor, so the cursor drops one full
            // item height before each new row, or below a header.
            if (counter % 3 == 0 && counter != 0)
            {
                yStartPos -= (int) item.GetComponent<UIWidget>().localSize.y;
            }
            

            item.transform.parent = shopTableContainer.transform;
            item.transform.localPosition = new Vector3(xOffset[counter % 3],
                yStartPos + item.GetComponent<UIWidget>().localSize.y / 2f);

            item.transform.localScale = Vector3.one;

            ShopItem shopItem = item.GetComponent<ShopItem>();
            shopItem.Init(data);
            shopItem.OnItemSelected += OnItemSelected;
            counter++;
            
            // The first catalogue entry becomes the default selection.
            if (currentItem == null)
            {
                currentItem = item.GetComponent<ShopItem>();
            }
        }
        
        Transform bgTableCollider = shopTableContainer.transform.Find("BgTableCollider");
        // Sized to three item widths and the table height plus two item heights, then centred on
        // that span. For example, a cursor of -1000 and items 300x360 give 900x1720, centred at y
        // = -140. itemSize stays zero if the catalogue is empty.
        bgTableCollider.GetComponent<UIWidget>().SetDimensions((int) (itemSize.x * 3), Mathf.Abs(yStartPos) + (int) (itemSize.y * 2)); 
        bgTableCollider.localPosition = new Vector3(bgTableCollider.localPosition.x, -Mathf.Abs(yStartPos)/2 + itemSize.y, bgTableCollider.localPosition.z);
    }

    private void OnItemSelected(ShopItem item)
    {
        // A fresh copy each time, so the preview differs from the saved look only in the selected
        // item's slot.
        playerAppearanceMeta = new PlayerAppearanceMeta(Account.PlayerAppearance);
        bool worn = false;

        if (currentItem != null)
        {
            currentItem.OnDeselected();
        }

        currentItem = item;
        descriptionLabel.text = I18n.GetString(item.data.description);


        // Makes sure the unarmed weapon is in the inventory, so every non-weapon item is previewed
        // empty-handed.
        if (!player.inventory.Contains(Weapon.WeaponType.empty))
        {
            player.inventory.Add(Weapon.WeaponType.empty);
        }

        player.EquipWeapon(Weapon.WeaponType.empty);

        switch (item.data.itemType)
        {
            case ShopItemData.ItemType.none:
                break;
            case ShopItemData.ItemType.premium:
                ApplyAppearance();
                
                break;
            case ShopItemData.ItemType.weapon:
                ApplyAppearance();

                // For weapons, path holds the enum's integer value. A non-numeric path makes
                // int.Parse throw.
                Weapon.WeaponType weapon = (Weapon.WeaponType) int.Parse(item.data.path);

                if (!player.inventory.Contains(weapon))
                {
                    player.inventory.Add(weapon);
                }

                player.EquipWeapon(weapon);
                break;
            case ShopItemData.ItemType.hair:
                // For wearables, path is the index for that slot. worn is true when the account
                // already wears that index.
                playerAppearanceMeta.hair = int.Parse(item.data.path);

                // get worn item
                worn = Account.PlayerAppearance.hair == playerAppearanceMeta.hair;

                ApplyAppearance();
                break;
            case ShopItemData.ItemType.legs:
                playerAppearanceMeta.legs = int.Parse(item.data.path);
                worn = Account.PlayerAppearance.legs == playerAppearanceMeta.legs;
                ApplyAppearance();
                break;
            case ShopItemData.ItemType.faceAccessories:

                playerAppearanceMeta.faceAccessories = int.Parse(item.data.path);
                worn = Account.PlayerAppearance.faceAccessories == playerAppearanceMeta.faceAccessories;

                ApplyAppearance();
                break;
            case ShopItemData.ItemType.headAccessories:
                playerAppearanceMeta.headAccessories = int.Parse(item.data.path);
                worn = Account.PlayerAppearance.headAccessories == playerAppearanceMeta.headAccessories;
                ApplyAppearance();
                break;
            case ShopItemData.ItemType.uniform:
                playerAppearanceMeta.uniform = int.Parse(item.data.path);
                worn = Account.PlayerAppearance.uniform == playerAppearanceMeta.uniform;
                ApplyAppearance();
                break;
            
            default:
                break;
        }
        
        UpdateBuyButton(item, worn);
    }

    private void ApplyAppearance()
    {
        // The whole appearance is swapped only when the uniform changes. The remaining parts are
        // then applied on top.
        if (player.appearanceIndex != playerAppearanceMeta.uniform)
        {
            player.SetAppearance(playerAppearanceMeta.uniform);
        }
                
        player.CurrentAppearance.ApplyAppearance(playerAppearanceMeta);
    }

    private void UpdateBuyButton(ShopItem item, bool isWorn)
    {
        SetActiveBuyButton(true);
        // Premium items always show a price with the nowOwned state, so OnBuy routes them to the
        // in-app purchase.
        if (item.data.itemType == ShopItemData.ItemType.premium)
        {
            buyButtonState = BuyButtonState.nowOwned;
        
            buyButtonTitleCenterLabel.enabled = false;
            buyButtonRealMoneyIcon.enabled = false;
            buyButtonVirtualMoneyIcon.enabled = false;

            buyButtonTitleLabel.enabled = true;
            buyButtonPriceLabel.enabled = true;
        
            if (item.data.currencyType == ShopItemData.CurrencyType.realmoney)
            {
                buyButtonRealMoneyIcon.enabled = true;
            }
            else
            {
                buyButtonVirtualMoneyIcon.enabled = true;
            }
        
            buyButtonTitleLabel.text = I18n.GetString("ui.shop.buy_button_buy");
            buyButtonPriceLabel.text = item.data.price;
        }
        else if (item.data.itemType == ShopItemData.ItemType.weapon)
        {
            // Owned weapons always show worn with the button disabled. There is no put-on step for
            // weapons.
            bool owned = Account.OwnedShopItems.Contains(item.data.id);
            
            buyButtonTitleCenterLabel.enabled = false;
            buyButtonTitleLabel.enabled = false;
            buyButtonPriceLabel.enabled = false;
            buyButtonRealMoneyIcon.enabled = false;
            buyButtonVirtualMoneyIcon.enabled = false;
            
            buyButtonState = owned ? BuyButtonState.worn : BuyButtonState.nowOwned;
            
            switch (buyButtonState)
            {
                case BuyButtonState.worn:
                    buyButtonTitleCenterLabel.enabled = true;
                    buyButtonTitleCenterLabel.text = I18n.GetString("ui.shop.buy_button_worn");
                    SetActiveBuyButton(false);
                    break;
                case BuyButtonState.nowOwned:

					// Items unlocked by finishing the game cannot be bought, so the button is
					// disabled with an unlock hint.
					if (item.data.currencyType == ShopItemData.CurrencyType.completegame)
					{
						buyButtonTitleCenterLabel.enabled = true;
						buyButtonTitleCenterLabel.text = I18n.GetString("ui.shop.buy_button_complete_to_unlock");
						SetActiveBuyButton(false);
					}
					else
					{
						buyButtonTitleLabel.enabled = true;
						buyButtonPriceLabel.enabled = true;
						if (item.data.currencyType == ShopItemData.CurrencyType.realmoney)
						{
							buyButtonRealMoneyIcon.enabled = true;
						}
						else
						{
							buyButtonVirtualMoneyIcon.enabled = true;
						}

						buyButtonTitleLabel.text = I18n.GetString("ui.shop.buy_button_buy");
						buyButtonPriceLabel.text = item.data.price;
					}

                    break;
                default:
                    break;
            }
                    
        }
        else if (IsWearableItem(item.data.itemType))
        {
            bool owned = Account.OwnedShopItems.Contains(item.data.id);
            
            buyButtonTitleCenterLabel.enabled = false;
            buyButtonTitleLabel.enabled = false;
            buyButtonPriceLabel.enabled = false;
            buyButtonRealMoneyIcon.enabled = false;
            buyButtonVirtualMoneyIcon.enabled = false;
            
            // Owned and worn gives worn, owned but not worn gives owned (put on), and not owned
            // gives nowOwned. For the none type no branch runs, so the button stays enabled with
            // the previous labels and state.
            buyButtonState = owned ? (isWorn ? BuyButtonState.worn : BuyButtonState.owned) : BuyButtonState.nowOwned;
            
            switch (buyButtonState)
            {
                case BuyButtonState.owned:
                    buyButtonTitleCenterLabel.enabled = true;
                    buyButtonTitleCenterLabel.text = I18n.GetString("ui.shop.buy_button_put_on");
                    
                    break;
                case BuyButtonState.worn:
                    buyButtonTitleCenterLabel.enabled = true;
                    buyButtonTitleCenterLabel.text = I18n.GetString("ui.shop.buy_button_worn");
                    SetActiveBuyButton(false);
                    break;
                case BuyButtonState.nowOwned:
                
                    if (item.data.currencyType == ShopItemData.CurrencyType.completegame)
                    {
                        buyButtonTitleCenterLabel.enabled = true;
                        buyButtonTitleCenterLabel.text = I18n.GetString("ui.shop.buy_button_complete_to_unlock");
                        SetActiveBuyButton(false);
                    }
                    else
                    {
                        buyButtonTitleLabel.enabled = true;
                        buyButtonPriceLabel.enabled = true;
                    
                        if (item.data.currencyType == ShopItemData.CurrencyType.realmoney)
                        {
                            buyButtonRealMoneyIcon.enabled = true;
                        }
                        else
                        {
                            buyButtonVirtualMoneyIcon.enabled = true;
                        }

                        buyButtonTitleLabel.text = I18n.GetString("ui.shop.buy_button_buy");
                        buyButtonPriceLabel.text = item.data.price;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    private void SetActiveBuyButton(bool value)
    {
        // Disabling the component blocks clicks, and SetState changes the look to match.
        buyButton.enabled = value;
        
        if (value)
        {
            buyButton.SetState(UIButtonColor.State.Normal,false);
        }
        else
        {
            buyButton.SetState(UIButtonColor.State.Disabled,false);
        }

    }
    
    private bool IsWearableItem(ShopItemData.ItemType t)
    {
        // Exactly five types are wearable, and each stores a slot index in path.
        return t == ShopItemData.ItemType.hair ||
               t == ShopItemData.ItemType.faceAccessories ||
               t == ShopItemData.ItemType.headAccessories ||
               t == ShopItemData.ItemType.legs ||
               t == ShopItemData.ItemType.uniform;
    }

    /// <summary>
    /// In the worn state, and any other state, a click only plays the sound.
    /// </summary>
    public void OnBuy()
    {
        SoundController.PlayButtonClick();

        switch (buyButtonState)
        {
            case BuyButtonState.owned:
                // Commits the preview built in OnItemSelected, which differs from the saved look
                // only in this item's slot.
                Account.PlayerAppearance = playerAppearanceMeta;
                Account.Save();
                currentItem.OnSelected();
                break;
            case BuyButtonState.nowOwned:
                if (currentItem.data.itemType == ShopItemData.ItemType.premium)
                {
                    // For premium items, path is passed on as the purchase identifier.
                    IAPAndroid.BuyIAP(currentItem.data.path);
                }
                else if (Account.Coins >= int.Parse(currentItem.data.price))
                {
                    Account.Coins -= int.Parse(currentItem.data.price);
                    Account.OwnedShopItems.Add(currentItem.data.id);
                    Account.Save();
                    // Saving comes before the item's widget is updated and re-selected, so the
                    // purchase is stored first.
                    currentItem.SetIfBought();
                    currentItem.OnSelected();
                    GameAnalytics.LogItemBought(currentItem.data.id); 
                }
                else
                {
                    // Single-button dialog: OK only closes it, and there is no second action.
                    ScreenController.Instance().ShowDialogScreen(true, I18n.GetString("ui.dialog.not_enough_coins"),
                        I18n.GetString("ui.dialog.ok"), string.Empty,
                        ()=>
                        {
                            ScreenController.Instance().HideDialogScreen();
                        },
                        null, 
                        DialogScreen.WindowButtonNumber.one);
                }

                break;
            default:
                break;
        }
    }
}
