/*
 * Builds the options panel inside the given modal and binds each control to a GlobalSettings
 * field. Each toggle is first set from the stored value, and its change listener then writes the
 * new value back and plays the click sound. Every control is found through a fixed chain of child
 * indexes, so changing the prefab's hierarchy breaks these lookups. The four type buttons share
 * one repaint closure that reads GlobalSettings.numberOfTypes, and the last two buttons open
 * external pages.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenuController : ViewMenuBarModal
{
    public override bool StartingModal(GameObject modal)
    {
        var optionsPanel = ViewController.GetPrefab("Prefab/UI/Options/Options");
        optionsPanel.transform.SetParent(modal.transform);
        optionsPanel.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        optionsPanel.GetComponent<RectTransform>().localPosition = Vector3.zero;

        //Sound
        var btnSound = optionsPanel.transform.GetChild(0).GetChild(1).GetChild(0).GetChild(1).GetComponent<Toggle>();
        // isOn is assigned before AddListener, so setting the initial state does not run the
        // listener or play a sound; the other toggles follow the same order.
        btnSound.isOn = GlobalSettings.audio;
        btnSound.onValueChanged.AddListener((status) =>
        {
            SoundsMenuController.MenuButton();
            GlobalSettings.audio = status;
        });

        //Tutorial
        var btnTutorial = optionsPanel.transform.GetChild(0).GetChild(1).GetChild(1).GetChild(1).GetComponent<Toggle>();
        btnTutorial.isOn = GlobalSettings.tutorial;
        btnTutorial.onValueChanged.AddListener((status) =>
        {
            // Changing the toggle in either direction clears all three per-game tutorial flags
            // before storing the new value.
            GlobalSettings.tutorialFreeCell = GlobalSettings.tutorialKlondike = GlobalSettings.tutorialSpider = false;
            GlobalSettings.tutorial = status;
            SoundsMenuController.MenuButton();
        });

        //Orientation
        var btnOrientation = optionsPanel.transform.GetChild(0).GetChild(1).GetChild(2).GetChild(1).GetComponent<Toggle>();
        // The toggle shows the inverse of the setting: on stores leftOrientation as false and off
        // stores it as true.
        btnOrientation.isOn = !GlobalSettings.leftOrientation;
        btnOrientation.onValueChanged.AddListener((status) =>
        {
            SoundsMenuController.MenuButton();
            GlobalSettings.leftOrientation = !status;
        });

        //deck
        var btnDeck = optionsPanel.transform.GetChild(0).GetChild(1).GetChild(3).GetChild(1).GetComponent<Toggle>();
        btnDeck.isOn = GlobalSettings.deckEstablished;
        btnDeck.onValueChanged.AddListener((status) =>
        {
            SoundsMenuController.MenuButton();
            GlobalSettings.deckEstablished = status;
        });

        //hints
        var btnHints = optionsPanel.transform.GetChild(0).GetChild(1).GetChild(4).GetChild(1).GetComponent<Toggle>();
        btnHints.isOn = GlobalSettings.hintsGame;
        btnHints.onValueChanged.AddListener((status) =>
        {
            GlobalSettings.hintsGame = status;
            SoundsMenuController.MenuButton();
        });

        //inactiveCards
        var btnInactiveCards = optionsPanel.transform.GetChild(0).GetChild(1).GetChild(5).GetChild(1).GetComponent<Toggle>();
        btnInactiveCards.isOn = GlobalSettings.inactiveCardShadow;
        btnInactiveCards.onValueChanged.AddListener((status) =>
        {
            GlobalSettings.inactiveCardShadow = status;
            SoundsMenuController.MenuButton();
        });

        //Steal one card
        var btnStealOne = optionsPanel.transform.GetChild(1).GetChild(0).GetChild(1).GetChild(0).GetChild(1).GetComponent<Toggle>();
        btnStealOne.isOn = GlobalSettings.stealOneCard;
        btnStealOne.onValueChanged.AddListener((status) =>
        {
            GlobalSettings.stealOneCard = status;
            SoundsMenuController.MenuButton();
        });

        //NumberOfTypes
        var layoutButtons = optionsPanel.transform.GetChild(1).GetChild(1).GetChild(1).GetChild(0).GetChild(1);
        var buttonOne = layoutButtons.GetChild(0).GetComponent<Button>();
        var buttonTwo = layoutButtons.GetChild(1).GetComponent<Button>();
        var buttonThree = layoutButtons.GetChild(2).GetComponent<Button>();
        var buttonFour = layoutButtons.GetChild(3).GetComponent<Button>();
        // Gives the active sprite to the button that matches numberOfTypes and the plain sprite to
        // the other three. A value outside 1 to 4 matches no case, so every sprite stays as it
        // was.
        SelectActive selectActive = () =>
        {
            switch (GlobalSettings.numberOfTypes)
            {
                case 1:
                    buttonOne.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton_active");
                    buttonTwo.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonThree.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonFour.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    break;
                case 2:
                    buttonOne.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonTwo.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton_active");
                    buttonThree.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonFour.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    break;
                case 3:
                    buttonOne.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonTwo.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonThree.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton_active");
                    buttonFour.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    break;
                case 4:
                    buttonOne.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonTwo.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonThree.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton");
                    buttonFour.image.sprite = ViewController.GetSprite("Sprites/UI Menu/Options/type-boton_active");
                    break;
            }
        };
        // Run once so that the stored value is shown before any button is clicked.
        selectActive();
        buttonOne.onClick.AddListener(() =>
        {
            // The setting is written before selectActive runs, because the repaint reads
            // GlobalSettings.numberOfTypes rather than the clicked button.
            GlobalSettings.numberOfTypes = 1;
            selectActive();
            SoundsMenuController.MenuButton();
        });
        buttonTwo.onClick.AddListener(() =>
        {
            GlobalSettings.numberOfTypes = 2;
            selectActive();
            SoundsMenuController.MenuButton();
        });
        buttonThree.onClick.AddListener(() =>
        {
            GlobalSettings.numberOfTypes = 3;
            selectActive();
            SoundsMenuController.MenuButton();
        });
        buttonFour.onClick.AddListener(() =>
        {
            GlobalSettings.numberOfTypes = 4;
            selectActive();
            SoundsMenuController.MenuButton();
        });

        //Privacy
        var privacy = optionsPanel.transform.GetChild(2).GetComponent<Button>();
        // Application.OpenURL passes the fixed address to the device, which opens it outside the
        // game.
        privacy.onClick.AddListener(() =>
        {
            Application.OpenURL("http://www.cardstudio.example/privacy_policy/privacy.htm");
        });

        //facebook page
        var facebook = optionsPanel.transform.GetChild(3).GetComponent<Button>();
        facebook.onClick.AddListener(() =>
        {
            Application.OpenURL("https://www.facebook.com/cardstudiogames");
        });

        // Returns false once every control has been wired.
        return false;
    }

    /// <summary>
    /// Parameterless delegate type that holds the repaint closure.
    /// </summary>
    private delegate void SelectActive();
}
