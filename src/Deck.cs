using System.Collections.Generic;
using Dorromex.Attributes;
using Dorromex.ExtensionMethods;
using UnityEngine;

namespace ZenroLio
{
    [System.Serializable()]
    public class Deck : MonoBehaviour
    {
        public List<Card> cards = new List<Card>();

        /// <summary>
        /// Creates cards from a supplied cards list.
        /// </summary>
        public void Populate(DeckVO deckVO)
        {
            foreach (CardVO cardVO in deckVO.cards)
            {
                Card card = ScriptableObject.CreateInstance<Card>();
                card.Populate(cardVO);
                AddCard(card);
            }
        }

        /// <summary>
        /// Add a card to the bottom of a deck.
        /// </summary>
        public void AddCard(Card card)
        {
            cards.Add(card);
        }

        /// <summary>
        /// Add several cards to deck.
        /// </summary>
        public void AddCards(List<Card> cards)
        {
            this.cards.AddRange(cards);
        }

        /// <summary>
        /// Remove a card from a deck.
        /// </summary>
        public void RemoveCard(Card card)
        {
            if (cards.Contains(card))
            {
                cards.Remove(card);
            }
        }

        /// <summary>
        /// Move a card in a deck so it's at the bottom.
        /// </summary>
        public void MoveToBottom(Card card)
        {
            // If the card was not in the deck, it is still appended.
            cards.Remove(card);
            cards.Add(card);
        }

        /// <summary>
        /// Gets the current top card.
        /// </summary>
        public Card GetCurrentCard()
        {
            // Index 0 is the top; AddCard appends at the bottom.
            if (cards.Count == 0) return null;

            return cards[0];
        }

        /// <summary>
        /// Shuffle cards in a deck.
        /// </summary>
        /// <remarks> Also available in inspector (Editor only) </remarks>
        [ExposeMethodInEditor]
        public void Shuffle()
        {
            cards.Shuffle();
        }

        /// <summary>
        /// Deal cards to players.
        /// </summary>
        public void Deal(int firstPlayer, List<Player> players, int handSize)
        {
            // firstPlayer must be a valid index into players.
            int currentPlayer = firstPlayer;
            foreach (Card card in cards)
            {
                Player player = players[currentPlayer];
                // Counts every card already in the player's deck, including any held before this
                // deal; a full hand skips this card without passing it to the next player.
                if (player.deck.cards.Count < handSize)
                {
                    player.deck.AddCard(card);
                    player.startingHand.Add(card.vo);
                }

                // Wraps to index 0. With 3 players and firstPlayer 2, the order is 2, 0, 1, 2.
                currentPlayer = currentPlayer < players.Count - 1 ? currentPlayer + 1 : 0;
            }

            // Cards that met a full hand are not dealt anywhere, and this clears them from the
            // deck too.
            cards.Clear();
        }

        /// <summary>
        /// Clears all cards from deck.
        /// </summary>
        public void Clear()
        {
            cards.Clear();
        }
    }
}
