/*
 * Drives the in-game pause menu built from a prefab. Opening it pauses the game through
 * Time.timeScale, and closing it resumes play unless the win screen is open. The home and restart
 * buttons raise events for listeners before loading another scene. The constructor stores the mode
 * and win controller and wires every button at once; the panel, continue and menu buttons all
 * toggle through Menu.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController
{
    Button menu;
    Button home;
    Button panel;
    Button reboot;
    Button _continue;
    CanvasGroup groupMenu;
    Text text;
    Mode mode;
    WinController winController;
    public MenuController(Mode mode, WinController winController)
    {
        this.mode = mode;
        this.winController = winController;
        GenerateVisualController();
    }

    public event EventHandler ResetOption;

    void GenerateVisualController()
    {
        GameObject controller = ViewController.GetPrefab("Prefab/UI/Menu");
        controller.GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        groupMenu = controller.transform.GetChild(0).GetComponent<CanvasGroup>();
        panel = controller.transform.GetChild(0).GetComponent<Button>();
        panel.onClick.AddListener(Menu);
        home = controller.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Button>();
        home.onClick.AddListener(Home);
        reboot = controller.transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<Button>();
        reboot.onClick.AddListener(Reboot);
        _continue = controller.transform.GetChild(0).GetChild(1).GetChild(2).GetComponent<Button>();
        _continue.onClick.AddListener(Menu);
        menu = controller.transform.Find("Menu").GetComponent<Button>();
        menu.onClick.AddListener(Menu);
        text = controller.transform.GetChild(0).GetChild(0).GetComponent<Text>();
    }

    /// <summary>
    /// The group's blocksRaycasts flag serves as the open state. When it is false, the call shows
    /// the panel and sets timeScale to 0. When it is true, the call hides the panel and restores
    /// timeScale to 1 only if winController.isOpen is false, which keeps the game frozen behind the
    /// win screen.
    /// </summary>
    public void Menu()
    {
        SoundsMenuController.MenuButton();
        if (!groupMenu.blocksRaycasts)
        {
            groupMenu.blocksRaycasts = true;
            groupMenu.alpha = 1;
            Time.timeScale = 0;
        }
        else
        {
            groupMenu.blocksRaycasts = false;
            groupMenu.alpha = 0;
            if (!winController.isOpen)
            {
                Time.timeScale = 1;
            }
        }
    }

    /// <summary>
    /// ResetOption listeners run before the Game scene reloads. After that, the four-wins-in-a-row
    /// mission is reset with false.
    /// </summary>
    void Reboot()
    {
        ResetOption(this, EventArgs.Empty);
        SoundsMenuController.MenuButton();
        SceneManager.LoadScene("Game");
        Mission.MissionHelper.MissionReset(Mission.MissionEnum.GeneralMode_Win4TimesInARow, false);
    }
    /// <summary>
    /// This follows the same order as Reboot: HomeOption listeners run first, then the Main scene
    /// loads and the same mission is reset.
    /// </summary>
    void Home()
    {
        HomeOption(this, EventArgs.Empty);
        SoundsMenuController.MenuButton();
        SceneManager.LoadScene("Main");
        Mission.MissionHelper.MissionReset(Mission.MissionEnum.GeneralMode_Win4TimesInARow, false);
    }
    public event EventHandler HomeOption;
}
