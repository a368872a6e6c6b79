/*
 * Builds the main menu bar with five tabs and handles the back or close request. The constructor
 * starts an analytics session through the tagged GoogleAnalytics object, then GenerateMenu fills a
 * MenuBarUICanvas with tiles. Each tile pairs the shared button prefab with a menu controller type
 * and a buttonAction that logs the screen and styles the button. The bar opens on index 2, the
 * GameMenuController tile, and returns there whenever a modal closes. Close either passes the
 * request to an open focus instance, switches back to index 2, or offers the exit dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuBarController
{
    GoogleAnalyticsV4 googleAnalytics;
    public MenuBarUICanvas menuBarUICanvas { get; private set; }
    public MenuBarController()
    {
        // The scene must hold an object tagged GoogleAnalytics that carries GoogleAnalyticsV4;
        // without it this line throws, so the session never starts and the menu is never built.
        googleAnalytics = GameObject.FindGameObjectWithTag("GoogleAnalytics").GetComponent<GoogleAnalyticsV4>();
        googleAnalytics.StartSession();
        GenerateMenu();
    }

    void GenerateMenu()
    {
        menuBarUICanvas = new MenuBarUICanvas
        {
            background = ViewController.GetSprite("Sprites/UI Menu/Cuero"),
            ratioSeparation = 2.5F,
            tiles = new List<ViewElementBar> {
                        new ViewElementBar(ViewController.GetPrefab("Prefab/UI/ButtonMenuBar"),typeof(StoreMenuController))
                        {
                            // Each buttonAction receives the instantiated button and logs its
                            // screen name. It then swaps in the tab's sprite, resets the scale to
                            // 1 and returns the Button component.
                            buttonAction = (mainContent)=>{
                                googleAnalytics.LogScreen("Store");
                                mainContent.GetComponent<Image>().sprite = ViewController.GetSprite("Sprites/UI Menu/Shop");
                                mainContent.transform.localScale = Vector3.one;
                                return mainContent.GetComponent<Button>();
                            }
                        },
                        new ViewElementBar(ViewController.GetPrefab("Prefab/UI/ButtonMenuBar"),typeof(CollectionMenuController))
                        {
                            buttonAction = (mainContent)=>{
                                googleAnalytics.LogScreen("Collection");
                                mainContent.GetComponent<Image>().sprite = ViewController.GetSprite("Sprites/UI Menu/Collection");
                                mainContent.transform.localScale = Vector3.one;
                                return mainContent.GetComponent<Button>();
                            }
                        },
                        new ViewElementBar(ViewController.GetPrefab("Prefab/UI/ButtonMenuBar"),typeof(GameMenuController))
                        {
                            buttonAction = (mainContent)=>{
                                googleAnalytics.LogScreen("GameMenu");
                                mainContent.GetComponent<Image>().sprite = ViewController.GetSprite("Sprites/UI Menu/Game");
                                mainContent.transform.localScale = Vector3.one;
                                return mainContent.GetComponent<Button>();
                            }
                        },
                        new ViewElementBar(ViewController.GetPrefab("Prefab/UI/ButtonMenuBar"),typeof(AchievementsMenuController))
                        {
                            buttonAction = (mainContent)=>{
                                    googleAnalytics.LogScreen("Achievements");
                                    mainContent.GetComponent<Image>().sprite = ViewController.GetSprite("Sprites/UI Menu/Achievements");
                                    mainContent.transform.localScale = Vector3.one;
                                    return mainContent.GetComponent<Button>();
                                }
                        },
                         new ViewElementBar(ViewController.GetPrefab("Prefab/UI/ButtonMenuBar"),typeof(OptionsMenuController))
                         {
                            buttonAction = (mainContent)=>{
                                    googleAnalytics.LogScreen("Options");
                                    mainContent.GetComponent<Image>().sprite = ViewController.GetSprite("Sprites/UI Menu/Options");
                                    mainContent.transform.localScale = Vector3.one;
                                    return mainContent.GetComponent<Button>();
                                }
                         }
            }
        };
        // The bar is generated first and then opened on index 2, the zero-based position of the
        // GameMenuController tile, which is the third of five.
        menuBarUICanvas.GenerateBar();
        menuBarUICanvas.SelectByIndex(2);
        // Closing any modal sends the bar back to the game tab at index 2, so the game tab stays
        // the resting state.
        menuBarUICanvas.CloseModal += (o, e) =>
        {
            menuBarUICanvas.SelectByIndex(2);
        };
    }

    /// <summary>
    /// Returns true when the menu bar handled the request itself, by showing the exit dialog or
    /// switching back to index 2. Returns false when an open focus instance took the request
    /// instead.
    /// </summary>
    public bool Close()
    {
        // A non-null focus instance takes the request through Focus, and the bar is left
        // unchanged.
        FocusInstance focusInstance = FocusInstanceHelper.GetFocusInstance();
        if (focusInstance == null)
        {
            if (menuBarUICanvas.currentIndex == 2)
            {
                // The exit dialog is destroyed in three ways. Its own FocusEvent destroys it, and
                // so does the cancel button at child 1/2. The confirm button at child 1/1 destroys
                // it and also quits the application.
                GameObject exit = ViewController.GetPrefab("Prefab/UI/UI Exit");
                exit.GetComponent<FocusInstance>().FocusEvent += (o, e) =>
                {
                    GameObject.Destroy(exit);
                };

                exit.transform.GetChild(1).GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    GameObject.Destroy(exit);
                    Application.Quit();
                });
                exit.transform.GetChild(1).GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
                {
                    GameObject.Destroy(exit);
                });
            }
            else
            {
                menuBarUICanvas.SelectByIndex(2);
            }
            return true;
        }
        else
        {
            focusInstance.Focus();
        }
        return false;
    }
  
}
