/*
 * Connects card views to the game mode. A dropped card tries to land on a target it collided with,
 * a tapped card is moved to a hinted destination, and every attempt is followed by UpdatedModel
 * for listeners. The constructor relays the mode's ChangedInformation as UpdatedModel and
 * subscribes to each card view's ClickUp, ClickDown and MoveAutomatic events. IsTake lets a target
 * ask the mode whether a card may be picked up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TypePile;
using UnityEngine;

public class ModeratorController : RootChild
{
    IEnumerator shake;
    Mode mode;
    Dictionary<Card, GameObject> cards;
    Dictionary<PileType, List<GameObject>> deckSpotView;


    public event EventHandler UpdatedModel;
    public ModeratorController(Mode mode, Dictionary<Card, GameObject> cards, Dictionary<PileType, List<GameObject>> deckSpotView)
    {
        this.cards = cards;
        this.mode = mode;
        this.deckSpotView = deckSpotView;
        this.mode.ChangedInformation += (o, e) => {
            UpdatedModel(this, EventArgs.Empty);
        };
        foreach (var keyValue in cards)
        {
            keyValue.Value.GetComponent<CardView>().ClickUp += (o, e) => { Action(o, e); };
            keyValue.Value.GetComponent<CardView>().ClickDown += (o, e) => { SoundsMenuController.TapOrMove(); };
            var c = keyValue.Value.GetComponent<CardView>();
            HintHelper.DeckSpotLoad(deckSpotView, mode);
            c.MoveAutomatic += (o, e) => { HintTap(o, e); };
        }
    }

    /// <summary>
    /// The colliders are sorted and walked from last to first, so the element ordered highest by
    /// BoxCollisionPercentage's comparison is tried first. The first target whose model the mode
    /// accepts ends the search and plays a positive sound. UpdatedModel fires even when no move
    /// succeeded.
    /// </summary>
    void Action(object o, EventCardView e)
    {
        CardView observable = e.origin;
        List<BoxCollisionPercentage> collider = e.colliderBoxes;
        collider.Sort();
        for (int i = collider.Count - 1; i >= 0; i--)
        {
            var collisionSombra = collider[i].gameObject;
            var phisicSombra = collisionSombra.GetComponent<ICommunication>();
            if (phisicSombra != null)
            {
                if (mode.IntentContentChange(observable.card, phisicSombra.GetModel()))
                {
                    SoundsMenuController.PositiveMove();
                    break;
                }
            }
        }
        if (UpdatedModel != null)
            UpdatedModel(this, EventArgs.Empty);
    }
    void HintTap(object o, EventArgs e)
    {
        var observable = (o as CardView);
        var card = observable.card;
        var childTransform = observable.transform.GetChild(0);
        var animator = childTransform.GetComponent<Animator>();    
        TrackController trackControllerDirect = new TrackController(mode, deckSpotView, cards, card);
        var trackOnlyFaceUp = trackControllerDirect.FindTrack(false);
        var execute = false;
        // The tapped card is matched to a hint by comparing color, suit, value, name and face
        // state rather than by reference. A hint with no spot targets its toCard; otherwise it
        // targets the spot.
        HintSolution hint = trackOnlyFaceUp.FirstOrDefault(p => p.fromCard.color == card.color && p.fromCard.suit == card.suit && p.fromCard.value == card.value && p.fromCard.name == card.name && p.fromCard.isFaceUp == card.isFaceUp);
        if (hint != null)
        {
            if (hint.spot == null)
            {
                execute = mode.IntentContentChange(observable.card, hint.toCard);
            }
            else
            {
                execute = mode.IntentContentChange(observable.card, hint.spot);
            }
        }
        // When the move fails, the card and every card chained after it through childCard vibrate,
        // with a tap sound for each chained card.
        if (!execute)
        {
            animator.SetTrigger("Vibrate");
            for (CardView temp = observable; temp.childCard != null; temp = temp.childCard)
            {
                SoundsMenuController.TapOrMove();
                childTransform = temp.childCard.transform.GetChild(0);
                animator = childTransform.GetComponent<Animator>();
                animator.SetTrigger("Vibrate");
            }
        }
        if (UpdatedModel != null)
            UpdatedModel(this, EventArgs.Empty);
    }
    public bool IsTake(ICommunication obj)
    {
        return mode.IntentTakeCard(obj.GetModel());
    }
}
