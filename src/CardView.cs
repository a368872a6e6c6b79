using System;
using System.Collections.Generic;
using System.Linq;
using TypePile;
using UnityEngine;

/// <summary>
/// A view that stands for a model: a card view's card, a spot view's pile.
/// </summary>
public interface ICommunication
{
    object GetModel();
}

public class BoxCollisionPercentage : IComparable<BoxCollisionPercentage>
{
    public GameObject gameObject;
    public float percentage;

    public int CompareTo(BoxCollisionPercentage other)
    {
        return percentage.CompareTo(other.percentage);
    }
}

public class EventCardView : EventArgs
{
    public CardView origin;
    public List<BoxCollisionPercentage> colliderBoxes;
}

/// <summary>
/// One card on the table. A drag moves it with the cards on it and its release reports the views it
/// overlaps; a tap plays a face-up card, or draws when it is the stock's.
/// </summary>
public class CardView : MonoBehaviour, ICommunication
{
    public const float width = 1, height = 1.4f;
    public Card card;
    public CardView childCard;
    public ModeratorController moderator;
    public event EventHandler ClickDown;
    public event EventHandler<EventCardView> ClickUp;
    public event EventHandler MoveAutomatic;
    Vector3 mouse;
    bool dragged;

    public object GetModel()
    {
        return card;
    }

    void OnMouseDown()
    {
        mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        dragged = false;
        if (ClickDown != null)
            ClickDown(this, EventArgs.Empty);
    }

    void OnMouseDrag()
    {
        var now = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (!card.isFaceUp || now.x == mouse.x && now.y == mouse.y)
            return;
        dragged = true;
        for (var view = this; view != null; view = view.childCard)
            view.transform.position += now - mouse;
        mouse = now;
    }

    void OnMouseUp()
    {
        if (!dragged)
        {
            if (!card.isFaceUp)
                moderator.IsTake(this);
            else if (MoveAutomatic != null)
                MoveAutomatic(this, EventArgs.Empty);
            return;
        }
        var moving = new List<GameObject>();
        for (var view = this; view != null; view = view.childCard)
            moving.Add(view.gameObject);
        var boxes = new List<BoxCollisionPercentage>();
        foreach (var other in FindObjectsOfType<MonoBehaviour>().Where(b => b is ICommunication && !moving.Contains(b.gameObject)))
        {
            var dx = width - Math.Abs(other.transform.position.x - transform.position.x);
            var dy = height - Math.Abs(other.transform.position.y - transform.position.y);
            if (dx > 0 && dy > 0)
                boxes.Add(new BoxCollisionPercentage { gameObject = other.gameObject, percentage = dx * dy / (width * height) });
        }
        boxes.Sort();
        if (ClickUp != null)
            ClickUp(this, new EventCardView { origin = this, colliderBoxes = boxes });
    }
}

/// <summary>
/// The place of one pile; a tap on the stock's spot draws, or turns the waste back over.
/// </summary>
public class SpotView : MonoBehaviour, ICommunication
{
    public Pile pile;
    public ModeratorController moderator;

    public object GetModel()
    {
        return pile;
    }

    void OnMouseUp()
    {
        if (pile.type == PileType.Stock)
            moderator.IsTake(this);
    }
}
