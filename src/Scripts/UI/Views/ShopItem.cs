/*
 * Shows one shop entry from its ShopItemData: title, price, currency icon and texture. The price
 * is replaced with an owned label once Account lists the item as bought. Premium items take their
 * displayed price from the store inventory, both now and whenever it is fetched again. Ownership
 * is re-checked on enable and after a saved-game snapshot loads, and selection is reported through
 * OnItemSelected so the owner can manage the highlight.
 */
#region

using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

#endregion

public class ShopItem : MonoBehaviour
{
    private bool isSelected;

    public ShopItemData data;

    public UISprite activeBgSprite;
    public UISprite coinIcon;
    public UISprite realMoneyIcon;

    public UITexture itemIcon;

    public UILabel titleLabel;
    public UILabel priceLabel;

    public event Action<ShopItem> OnItemSelected;

    public void Init(ShopItemData data)
    {
        this.data = data;

        titleLabel.text = I18n.GetString(data.title);

        priceLabel.text = I18n.GetString(data.price);
        if (data.itemType == ShopItemData.ItemType.premium)
        {
            // These handlers are removed in OnDestroy, so the static events stop calling into a
            // destroyed item.
            IAPAndroid.OnInventoryFetched += IAPAndroid_OnInventoryFetched;
            FetchPrice();
        }

        GPGManager.loadSnapshotSucceededEvent += GPGManager_loadSnapshotSucceededEvent;

        if (data.currencyType == ShopItemData.CurrencyType.virtualmoney)
        {
            // Virtual-money prices take the title's size and horizontal position.
            priceLabel.SetDimensions((int)titleLabel.localSize.x, (int)titleLabel.localSize.y);
            priceLabel.transform.localPosition = new Vector3(titleLabel.transform.localPosition.x,
                                                             priceLabel.transform.localPosition.y,
                                                             priceLabel.transform.localPosition.z);
        }

        realMoneyIcon.enabled = data.currencyType == ShopItemData.CurrencyType.realmoney;
        coinIcon.enabled = data.currencyType == ShopItemData.CurrencyType.virtualmoney;


        itemIcon.mainTexture = Resources.Load(string.Format("Shop/Icon/{0}", data.icon)) as Texture;

        SetIfBought();
    }

    void GPGManager_loadSnapshotSucceededEvent(GPGSnapshot snapshot)
    {
        // Ownership is re-checked half a second after the snapshot loads, not immediately.
        StartCoroutine(Actions.DelayCall(() =>
            {
                SetIfBought();
            }, 0.5f));
    }

    private void FetchPrice()
    {
        foreach (GoogleSkuInfo product in IAPAndroid.inventory)
        {
            if (product.productId == data.path)
            {
                // Matches the store product id against data.path and replaces both the label and
                // data.price with the store's price string.
                priceLabel.text = data.price = product.price;
            }
        }
    }

    private void OnDestroy()
    {
        IAPAndroid.OnInventoryFetched -= IAPAndroid_OnInventoryFetched;
        GPGManager.loadSnapshotSucceededEvent -= GPGManager_loadSnapshotSucceededEvent;
    }

    private void OnEnable()
    {
        SetIfBought();
    }

    public void SetIfBought()
    {
        // Only switches to the owned state; it never restores the price.
        if (Account.OwnedShopItems.Contains(data.id))
        {
            priceLabel.text = I18n.GetString("ui.shop.item_owned");
            coinIcon.enabled = realMoneyIcon.enabled = false;
        }
    }


    public void OnSelected()
    {
        SoundController.PlayButtonClick();

        // The event fires before this item highlights itself, so a listener can clear the other
        // items first.
        if (OnItemSelected != null)
            OnItemSelected(this);

        isSelected = true;
        activeBgSprite.enabled = true;
    }

    public void OnDeselected()
    {
        isSelected = false;
        activeBgSprite.enabled = false;
    }


    void IAPAndroid_OnInventoryFetched(List<GoogleSkuInfo> obj)
    {
        // Price first, then ownership, so the owned label is not overwritten by the fetched price.
        FetchPrice();
        SetIfBought();
    }
}
