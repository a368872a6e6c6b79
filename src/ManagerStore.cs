/*
 * Keeps the player's saved data, options and the shop and collection tables. ManagerStore loads
 * one DataStore from XML when first used, and code elsewhere changes its fields and then calls
 * SaveStore to write the whole store back. GlobalSettings reads PlayerPrefs on every get and
 * writes on every set, so it caches nothing. Purchaser and the collection code spend or add coins,
 * ads and card codes on ManagerStore.dataStore and then save. Card codes are a design name, a
 * space and a number from 1 to 4.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Mission;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The saved data, kept as DataStore.xml under Application.persistentDataPath; a new one when absent.
/// </summary>
public static class ManagerStore
{
    /// <summary>
    /// Static field initializers run in textual order, so serializer must stay above dataStore; if
    /// it moved below, LoadStore would run with serializer still null.
    /// </summary>
    static XmlSerializer serializer = new XmlSerializer(typeof(DataStore));
    static string path => Path.Combine(Application.persistentDataPath, "DataStore.xml");
    /// <summary>
    /// Loaded once, the first time ManagerStore is used, and shared by every caller; changes are
    /// kept in memory until SaveStore.
    /// </summary>
    public static DataStore dataStore = LoadStore();

    static DataStore LoadStore()
    {
        // A missing file gives a fresh DataStore with its defaults, which is not written until
        // some code calls SaveStore; a malformed file makes Deserialize throw, and nothing here
        // catches it.
        if (!File.Exists(path))
            return new DataStore();
        using (var stream = File.OpenRead(path))
            return (DataStore)serializer.Deserialize(stream);
    }

    public static void SaveStore()
    {
        // Creating the folder first lets File.Create succeed on a fresh install; CreateDirectory
        // does nothing if the folder exists.
        Directory.CreateDirectory(Application.persistentDataPath);
        // File.Create truncates an existing file, so every save rewrites the whole store.
        using (var stream = File.Create(path))
            serializer.Serialize(stream, dataStore);
    }
}

public class DataStore
{
    public int coins;
    public List<string> simpleCardCodes = new List<string>();
    public List<string> premiumCardCodes = new List<string>();
    public int accountWonGames;
    public DateTime lastSimpleReward;
    public DateTime lastPremiumReward;
    public bool isAds = true;
    /// <summary>
    /// A store built with the constructor starts with one record of each mission, dated when the
    /// DataStore is constructed.
    /// </summary>
    public MissionStore missionStore = new MissionStore(DateTime.Now);

    public void AddSimpleCardCodes(List<string> codes)
    {
        // Except skips owned codes and also drops repeats: adding ["Wood 1", "Wood 1", "Wood 2"]
        // to ["Wood 2"] adds only "Wood 1".
        simpleCardCodes.AddRange(codes.Except(simpleCardCodes));
    }

    public void AddPremiumCardCodes(List<string> codes)
    {
        premiumCardCodes.AddRange(codes.Except(premiumCardCodes));
    }
}

/// <summary>
/// The player's options, kept in PlayerPrefs.
/// </summary>
public static class GlobalSettings
{
    static bool Get(string key, bool defaultValue)
    {
        // A missing key gives the default; any stored value other than 1 reads as false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    static void Set(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static bool audio
    {
        get { return Get("audio", true); }
        // Only the setter applies the volume, which is why Init_Menu.Start sets
        // AudioListener.volume from this value itself.
        set { Set("audio", value); AudioListener.volume = value ? 1 : 0; }
    }
    public static bool tutorial { get { return Get("tutorial", true); } set { Set("tutorial", value); } }
    public static bool tutorialFreeCell { get { return Get("tutorialFreeCell", false); } set { Set("tutorialFreeCell", value); } }
    public static bool tutorialKlondike { get { return Get("tutorialKlondike", false); } set { Set("tutorialKlondike", value); } }
    public static bool tutorialSpider { get { return Get("tutorialSpider", false); } set { Set("tutorialSpider", value); } }
    public static bool leftOrientation { get { return Get("leftOrientation", false); } set { Set("leftOrientation", value); } }
    public static bool deckEstablished { get { return Get("deckEstablished", false); } set { Set("deckEstablished", value); } }
    public static bool hintsGame { get { return Get("hintsGame", true); } set { Set("hintsGame", value); } }
    public static bool inactiveCardShadow { get { return Get("inactiveCardShadow", true); } set { Set("inactiveCardShadow", value); } }
    public static bool stealOneCard { get { return Get("stealOneCard", true); } set { Set("stealOneCard", value); } }
    public static int numberOfTypes { get { return PlayerPrefs.GetInt("numberOfTypes", 1); } set { PlayerPrefs.SetInt("numberOfTypes", value); } }

    // Codes of reward cards that the collection has not shown yet.
    public static List<string> unseenCards
    {
        // A missing key reads as an empty string, which RemoveEmptyEntries turns into an empty
        // list rather than a list holding "".
        get { return PlayerPrefs.GetString("unseenCards").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList(); }
        set { PlayerPrefs.SetString("unseenCards", string.Join(",", value)); }
    }

    public static void AddUnseenCards(List<string> codes)
    {
        // Union keeps the existing order, appends new codes and drops duplicates, so adding a code
        // twice stores it once.
        unseenCards = unseenCards.Union(codes).ToList();
    }
}

public enum ConsumableType
{
    Money, noAds
}

public class ItemBuy
{
    public string productId;
    public int money;
    public double amount4Buy;

    public Sprite GetSprite()
    {
        return ViewController.GetSprite("Sprites/UI Menu/Store/" + productId);
    }
}

public static class ConsumablesHelper
{
    /// <summary>
    /// The no-ads item has money 0; Purchaser picks what to grant by the type it is given, not by
    /// the item.
    /// </summary>
    public static Dictionary<ConsumableType, List<ItemBuy>> consumables = new Dictionary<ConsumableType, List<ItemBuy>>
    {
        { ConsumableType.Money, new List<ItemBuy> {
            new ItemBuy { productId = "coins_100", money = 100, amount4Buy = 0.99 },
            new ItemBuy { productId = "coins_500", money = 500, amount4Buy = 3.99 },
            new ItemBuy { productId = "coins_1200", money = 1200, amount4Buy = 7.99 },
        } },
        { ConsumableType.noAds, new List<ItemBuy> { new ItemBuy { productId = "no_ads", amount4Buy = 2.99 } } },
    };
}

public static class Purchaser
{
    /// <summary>
    /// Buys through billing: paid, a pack's coins are added (a coin flies from origin) or ads are
    /// removed, and the store is saved; unpaid, a message says so.
    /// </summary>
    public static void BuyProductID(ItemBuy item, ConsumableType type, GameObject origin = null)
    {
        // The purchase result arrives in the callback; on false nothing is granted or saved.
        StoreController.InitiatePurchase(item.productId, (paid) =>
        {
            if (!paid)
            {
                ViewController
                    .GenerateGlobalMessageUpper()
                    .Message(new List<Message> {
                        new Message{text = "The purchase was not completed.", duration = 2 },
                    })
                    .Show(false, 3);
                return;
            }
            if (type == ConsumableType.noAds)
            {
                ManagerStore.dataStore.isAds = false;
            }
            else
            {
                // Coins are added before the coin animation starts, and the animation only plays
                // when an origin object is given.
                ManagerStore.dataStore.coins += item.money;
                if (origin != null)
                    CoinHelper.CreateCoin_SceneMenu(origin.transform.position, () => { });
            }
            // Both grants are saved here, so a paid purchase is written before the callback
            // returns.
            ManagerStore.SaveStore();
        });
    }
}

public enum TypeReward
{
    Simple, Premium
}

public class ItemCard
{
    public string styleDeck;
    public TypeReward typeReward;
    public int price;
}

public class ItemBlock
{
    public string pathImage;
}

public class ItemBlockByCard
{
    public ItemCard itemCard;
    public ItemBlock itemBlock;
}

/// <summary>
/// The deck designs and their card codes, e.g. "Wood 2" for the second card of the Wood design.
/// </summary>
public static class CollectionHelper
{
    static ItemCard[] decks =
    {
        new ItemCard { styleDeck = "Classic", typeReward = TypeReward.Simple, price = 30 },
        new ItemCard { styleDeck = "Wood", typeReward = TypeReward.Simple, price = 50 },
        new ItemCard { styleDeck = "Gold", typeReward = TypeReward.Premium, price = 80 },
    };

    /// <summary>
    /// Three designs times numbers 1 to 4 give 12 codes, "Classic 1" to "Gold 4"; ToDictionary
    /// throws on a repeated key, so design names must be unique.
    /// </summary>
    public static Dictionary<string, ItemBlockByCard> allItemBlocks = decks
        .SelectMany(deck => Enumerable.Range(1, 4).Select(n => new ItemBlockByCard { itemCard = deck, itemBlock = new ItemBlock { pathImage = n.ToString() } }))
        .ToDictionary(b => b.itemCard.styleDeck + " " + b.itemBlock.pathImage);

    static System.Random random = new System.Random();

    public static List<string> GetRandomCode(TypeReward type, int count)
    {
        // Ordering by a random key shuffles the codes of that reward type, and Take returns fewer
        // when fewer exist: Simple has 8 codes, so a count of 10 gives 8. Owned codes are not
        // excluded.
        return allItemBlocks.Where(p => p.Value.itemCard.typeReward == type).Select(p => p.Key).OrderBy(p => random.Next()).Take(count).ToList();
    }

    /// <summary>
    /// Number of deck designs whose every code is owned.
    /// </summary>
    public static int CountDeckActives(List<string> simpleCardCodes, List<string> premiumCardCodes)
    {
        // Groups by the ItemCard instance, so a design counts once all four of its codes appear in
        // either list: owning "Wood 1" to "Wood 4" gives 1.
        return allItemBlocks.GroupBy(p => p.Value.itemCard).Count(deck => deck.All(p => simpleCardCodes.Contains(p.Key) || premiumCardCodes.Contains(p.Key)));
    }
}

public static class CardViewHelper
{
    public static string GetStringPath(string styleDeck)
    {
        // The collection appends "/" and the card's number, e.g. "Sprites/Cards/Wood/2".
        return "Sprites/Cards/" + styleDeck;
    }
}
