/*
 * Fills the store modal with one entry for each Money consumable and a no-ads panel below it. Each
 * entry's button plays the click sound and passes its ItemBuy to Purchaser.BuyProductID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreMenuController : ViewMenuBarModal
{
    private GameObject store;

    public event EventHandler<ItemBuy> InitiateBuy;

    public override bool StartingModal(GameObject modal)
    {
        loadItems(modal);
        loadNoAds(modal);

        return false;
    }

    void loadItems(GameObject modal)
    {
        store = ViewController.GetPrefab("Prefab/UI/Store/Panel_Money");
        store.transform.SetParent(modal.transform);
        store.transform.localScale = Vector3.one;
        // The coin panel sits 250 units above the modal's centre, and the no-ads panel sits 330
        // units below it.
        store.GetComponent<RectTransform>().localPosition = new Vector3(0, 250, 0);

        var grid = store.transform.GetChild(1).transform;

        // The dictionary must contain the Money key. Each foreach iteration has its own money and
        // img, so each button's listener buys its own package; a money value of 500 is shown as
        // "500 Coins".
        List<ItemBuy> moneylist = ConsumablesHelper.consumables[ConsumableType.Money];
        foreach (var money in moneylist)
        {
            GameObject item;
            item = ViewController.GetPrefab("Prefab/UI/Store/SubPanel_Money");
            item.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
            item.transform.SetParent(grid);
            item.transform.localScale = Vector3.one;

            Text txtCoin = item.transform.GetChild(1).GetComponent<Text>();
            Text txtPersonification = item.transform.GetChild(2).GetComponent<Text>();
            Button buttonMoney = item.transform.GetChild(0).GetComponent<Button>();
            Image img = item.transform.GetChild(3).GetComponent<Image>();

            txtCoin.text = money.money.ToString() + " Coins";
            txtPersonification.text = "$" + money.amount4Buy.ToString();
            img.sprite = money.GetSprite();
            buttonMoney.onClick.AddListener(() =>
            {
                SoundsMenuController.MenuButton();
                Purchaser.BuyProductID(money, ConsumableType.Money, img.gameObject);
            });
        }
    }

    void loadNoAds(GameObject modal)
    {

        // The first noAds entry is read only when the button is clicked, so the list must not be
        // empty by then.
        List<ItemBuy> noAdsItem = ConsumablesHelper.consumables[ConsumableType.noAds];
        GameObject item;
        item = ViewController.GetPrefab("Prefab/UI/Store/Panel_NoAds");
        item.transform.SetParent(modal.transform);
        item.GetComponent<RectTransform>().localPosition = new Vector3(0, -330, 0);
        item.transform.localScale = Vector3.one;

        var buttonNoAds = item.GetComponent<Button>();

        // The purchase listener is added only while isAds is true; otherwise the button is
        // disabled and has no listener.
        if (ManagerStore.dataStore.isAds)
        {
            buttonNoAds.onClick.AddListener(() =>
            {
                SoundsMenuController.MenuButton();
                Purchaser.BuyProductID(noAdsItem[0], ConsumableType.noAds);
            });
        }
        else
        {
            buttonNoAds.interactable = false;
        }


    }


}
