using System;
using System.Collections.Generic;
using System.Linq;
using TypePile;
using UnityEngine;

namespace TypePile
{
    public enum PileType
    {
        Stock, Waste, Foundation, Tableau
    }

    public enum CardColor
    {
        Black, Red
    }

    public enum Suit
    {
        Clubs, Diamonds, Hearts, Spades
    }

    public class Card
    {
        public CardColor color;
        public Suit suit;
        public int value;
        public string name;
        public bool isFaceUp;

        public Card Copy()
        {
            return (Card)MemberwiseClone();
        }
    }

    /// <summary>
    /// The model behind one spot: its cards, bottom first.
    /// </summary>
    public class Pile
    {
        public PileType type;
        public List<Card> cards = new List<Card>();
        public Card top { get { return cards.LastOrDefault(); } }
    }
}

/// <summary>
/// A Klondike deal: stock, waste, four foundations and seven tableau piles, in that order.
/// </summary>
public class Mode
{
    public List<Pile> piles = new List<Pile>();
    public event EventHandler ChangedInformation;

    public Mode()
    {
        foreach (var type in new[] { PileType.Stock, PileType.Waste })
            piles.Add(new Pile { type = type });
        for (int i = 0; i < 11; i++)
            piles.Add(new Pile { type = i < 4 ? PileType.Foundation : PileType.Tableau });
        var random = new System.Random();
        var deck = Enum.GetValues<Suit>()
            .SelectMany(suit => Enumerable.Range(1, 13).Select(value => new Card
            {
                suit = suit,
                value = value,
                color = suit == Suit.Diamonds || suit == Suit.Hearts ? CardColor.Red : CardColor.Black,
                name = "A23456789TJQK"[value - 1].ToString().Replace("T", "10") + suit.ToString()[0],
            }))
            .OrderBy(c => random.Next()).ToList();
        // Tableau pile i gets i + 1 cards, the last one face up; the rest is the stock.
        var tableau = Piles(PileType.Tableau).ToList();
        for (int i = 0; i < tableau.Count; i++)
        {
            tableau[i].cards.AddRange(deck.Take(i + 1));
            deck.RemoveRange(0, i + 1);
            tableau[i].top.isFaceUp = true;
        }
        piles[0].cards.AddRange(deck);
    }

    public IEnumerable<Pile> Piles(PileType type)
    {
        return piles.Where(p => p.type == type);
    }

    public Pile PileOf(Card card)
    {
        return piles.FirstOrDefault(p => p.cards.Contains(card));
    }

    public bool IsWon()
    {
        return Piles(PileType.Foundation).Sum(p => p.cards.Count) == 52;
    }

    /// <summary>
    /// A copy of the deal with copies of its cards, raising no events.
    /// </summary>
    public Mode Copy()
    {
        var copy = (Mode)MemberwiseClone();
        copy.ChangedInformation = null;
        copy.piles = piles.Select(p => new Pile { type = p.type, cards = p.cards.Select(c => c.Copy()).ToList() }).ToList();
        return copy;
    }

    /// <summary>
    /// Moves the card, with the cards on it, onto the target: a pile or the top card of one.
    /// </summary>
    public bool IntentContentChange(Card card, object target)
    {
        var from = PileOf(card);
        var to = target as Pile ?? PileOf(target as Card);
        if (from == null || to == null || from == to || !card.isFaceUp || target is Card && to.top != target)
            return false;
        var index = from.cards.IndexOf(card);
        var moving = from.cards.Skip(index).ToList();
        if (from.type != PileType.Tableau && moving.Count > 1)
            return false;
        var top = to.top;
        bool legal;
        switch (to.type)
        {
            case PileType.Foundation:
                legal = moving.Count == 1 && (top == null ? card.value == 1 : top.suit == card.suit && card.value == top.value + 1);
                break;
            case PileType.Tableau:
                legal = top == null ? card.value == 13 : top.isFaceUp && top.color != card.color && card.value == top.value - 1;
                break;
            default:
                legal = false;
                break;
        }
        if (!legal)
            return false;
        from.cards.RemoveRange(index, moving.Count);
        to.cards.AddRange(moving);
        if (from.type == PileType.Tableau && from.top != null)
            from.top.isFaceUp = true;
        Changed();
        return true;
    }

    /// <summary>
    /// The stock's top card or its spot draws 1 or 3 cards onto the waste; the empty stock's spot
    /// turns the waste back over.
    /// </summary>
    public bool IntentTakeCard(object model)
    {
        var stock = piles[0];
        var waste = piles[1];
        if (model != stock && (model == null || model != stock.top))
            return false;
        if (stock.top != null)
        {
            for (int i = GlobalSettings.stealOneCard ? 1 : 3; i > 0 && stock.top != null; i--)
            {
                var card = stock.top;
                stock.cards.Remove(card);
                card.isFaceUp = true;
                waste.cards.Add(card);
            }
        }
        else if (waste.top != null)
        {
            waste.cards.Reverse();
            waste.cards.ForEach(c => c.isFaceUp = false);
            stock.cards.AddRange(waste.cards);
            waste.cards.Clear();
        }
        else
        {
            return false;
        }
        Changed();
        return true;
    }

    void Changed()
    {
        if (ChangedInformation != null)
            ChangedInformation(this, EventArgs.Empty);
    }
}

public class HintSolution
{
    public Card fromCard;
    public Card toCard;
    public Pile spot;
}

/// <summary>
/// Finds the legal moves of one card, each tried on a copy of the deal.
/// </summary>
public class TrackController
{
    Mode mode;
    Dictionary<PileType, List<GameObject>> deckSpotView;
    Card card;

    public TrackController(Mode mode, Dictionary<PileType, List<GameObject>> deckSpotView, Dictionary<Card, GameObject> cards, Card card)
    {
        this.mode = mode;
        this.deckSpotView = deckSpotView;
        this.card = card;
    }

    /// <summary>
    /// With faceDown false, a face-down card has no moves.
    /// </summary>
    public List<HintSolution> FindTrack(bool faceDown)
    {
        var solutions = new List<HintSolution>();
        var from = mode.PileOf(card);
        if (from == null || !faceDown && !card.isFaceUp)
            return solutions;
        foreach (var spot in deckSpotView.Values.SelectMany(v => v).Select(v => v.GetComponent<SpotView>().pile))
        {
            var copy = mode.Copy();
            var copyCard = copy.piles[mode.piles.IndexOf(from)].cards[from.cards.IndexOf(card)];
            var copyTarget = copy.piles[mode.piles.IndexOf(spot)];
            if (copy.IntentContentChange(copyCard, (object)copyTarget.top ?? copyTarget))
                solutions.Add(new HintSolution { fromCard = copyCard, toCard = spot.top, spot = spot.top == null ? spot : null });
        }
        return solutions;
    }
}

public static class HintHelper
{
    /// <summary>
    /// Gives each spot view the pile of its type and place.
    /// </summary>
    public static void DeckSpotLoad(Dictionary<PileType, List<GameObject>> deckSpotView, Mode mode)
    {
        foreach (var spots in deckSpotView)
        {
            var piles = mode.Piles(spots.Key).ToList();
            for (int i = 0; i < spots.Value.Count; i++)
                spots.Value[i].GetComponent<SpotView>().pile = piles[i];
        }
    }
}
