/*
 * Keeps one player's deck of 3D cards as an ordered list of pooled card objects and drives their
 * layout and animation with DOTween. The list's last element is the top card and its first element
 * is the bottom card, and every move, swipe, win or keep rotates that list. SetPlayer fills the
 * list from the player's deck and parks the cards off to the side; Deal then slides them into
 * place. After that, PositionForCarousel or PositionForGameplay lays the cards out. Swipes animate
 * within that layout, and the top-card moves flip the top card before reordering. Clicks on any
 * card are re-raised through the deck's own selected event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorromex.Attributes;
using Dorromex.ExtensionMethods;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroLio
{
    // -========================================================================================-
    public class CardDeck3D : MonoBehaviour
    {
        // -========================================================================================-    
        public CategorySelected selected = new CategorySelected();
        /// <summary>
        /// Passed to SetOwner on every card this deck creates or takes from an opponent.
        /// </summary>
        public int playerNum;
        public Player player;

        /// <summary>
        /// Last stat chosen by the player, stored by OnPlayerStatSelection.
        /// </summary>
        public CardStat currentSelectedStat;
        /// <summary>
        /// Layout tuning: the z of the bottom slot, z step per card, scale lost per card, x step
        /// per card in the carousel and y step per card in gameplay layout.
        /// </summary>
        public float bottomOfDeckZ = -0.01f;
        public float cardGapZ = 0.005f;
        public float carouselScaleFactor = 0.01f;
        public float carouselOffsetX = 0.5f;
        public float gameplayOffsetY = 1.0f;

        public bool garageCard = false;

        /// <summary>
        /// Added to every card by PositionForDeal and subtracted again by Deal, so the cards slide
        /// in from 30 units along x.
        /// </summary>
        private Vector3 preDealOffset = new Vector3(30, 0, 0);

        /// <summary>
        /// Deck order: index 0 is the bottom card and the last index is the top card.
        /// </summary>
        private List<GameObject> cards;
        private GameObject cardPrefab;

        /// <summary>
        /// Which side the carousel fans to; set only by PositionForCarousel and read by both swipes
        /// to pick which card moves.
        /// </summary>
        private bool carouselToLeft = false;
        /// <summary>
        /// Blocks a new swipe until the previous one's 0.5 s refresh runs, or until a swipe bails
        /// out because the top card is flipping.
        /// </summary>
        private bool animatingSwipe = false;

        // -========================================================================================-    
        void Awake()
        {
            // Used only by ActuallyWinACard; other cards come from the CardPool.
            cardPrefab = Resources.Load<GameObject>("Prefabs/Elements/Card");
            cards = new List<GameObject>();
        }

        // -========================================================================================-    
        public int CardCount()
        {
            return cards.Count;
        }

        // -========================================================================================-    
        // Set up the deck for the given player
        public void SetPlayer(Player player)
        {
            // Order matters: the listener goes on first, then the cards are built, then they are
            // offset so a later Deal call can slide them home.
            this.player = player;
            // When player process a deck selection, store it
            player.categorySelected.AddListenerOnce(OnPlayerStatSelection);
            // Instantiate the card prefabs
            Populate(player.deck);
            // Arrange them all in a pile
            PositionForDeal();
        }

        // -========================================================================================-    
        // Wipe the deck entirely
        public void Reset()
        {
            // Remove listeners from player
            if (player != null) player.categorySelected.RemoveListener(OnPlayerStatSelection);
            // The listener is removed before the cards go back to the pool, so a late stat
            // selection does not reach a released card.
            DestroyDeck();
        }

        // -========================================================================================-    
        private void OnPlayerStatSelection(CardStat stat)
        {
            // Only the current top card is told about the stat.
            Card3D card = TopCard();
            currentSelectedStat = stat;

            card.SelectedStatButton(stat);
        }

        // -========================================================================================-    
        // Create an instance of the Card prefab for each card in the deck
        public void Populate(Deck deck)
        {
            // Lays card i at z = bottomOfDeckZ - cardGapZ * i, so each later card sits one gap
            // further along negative z than the card before it.
            CardPool cardPool = FindObjectOfType<CardPool>();
            for (var i = 0; i < deck.cards.Count; ++i)
            {
                GameObject cardPrefabInstance = cardPool.ClaimCard();
                cardPrefabInstance.transform.SetParent(this.transform);
                cardPrefabInstance.transform.localScale = Vector3.one;
                cardPrefabInstance.transform.localPosition = new Vector3(0, 0, bottomOfDeckZ + (-cardGapZ * i));
                CardFlip cardFlip = cardPrefabInstance.GetComponent<CardFlip>();
                cardFlip.SetSortOder(i, true);
                cardFlip.SetGarageCard(garageCard);
                Card3D card = cardPrefabInstance.GetComponent<Card3D>();
                card.SetOwner(playerNum);
                // Reverses the deck: for 3 cards, i = 0 gets deck.cards[2] and i = 2 gets
                // deck.cards[0], so the deck's first card becomes the list's last element, the
                // top.
                card.Populate(deck.cards[(deck.cards.Count - (1 + i))]); // make deck is top first
                // Forwards the card's selection into this deck's selected event.
                card.selected.AddListener(selected.Invoke);
                card.garageCard = garageCard;
                cards.Add(cardPrefabInstance);
            }
        }

        // -========================================================================================-    
        public bool IsCardOnTop(GameObject card)
        {
            // Throws on an empty deck, since Last needs at least one element.
            GameObject top = cards.Last();
            return card == top;
        }

        // -========================================================================================-    
        // Change which card is on top of the deck
        [ExposeMethodInEditor()]
        public void SwipeLeft()
        {
            // Ignored while a swipe is in progress; the flag is cleared by the delayed refresh or
            // by an early bail-out.
            if (animatingSwipe) return;
            animatingSwipe = true;
            // With the carousel fanned right, a left swipe sends the top card to the back; fanned
            // left, the bottom card comes to the front instead.
            if (!carouselToLeft)
            {
                SwipeTopCardToBack();
            }
            else
            {
                SwipeBottomCardToFront();
            }
        }

        // -========================================================================================-    
        // Change which card is on top of the deck
        [ExposeMethodInEditor()]
        public void SwipeRight()
        {
            if (animatingSwipe) return;
            animatingSwipe = true;

            // Mirror of SwipeLeft: the same two moves, chosen the other way round.
            if (carouselToLeft)
            {
                SwipeTopCardToBack();
            }
            else
            {
                SwipeBottomCardToFront();
            }
        }

        // -========================================================================================-    
        [ExposeMethodInEditor()]
        public void PositionForDeal()
        {
            for (var i = 0; i < cards.Count; ++i)
            {
                // Relative add, so it must run once per Deal; calling it twice leaves the cards 60
                // units out after a Deal.
                cards[i].transform.localPosition = cards[i].transform.localPosition + preDealOffset;
            }
        }

        // -========================================================================================-    
        private void SwipeBottomCardToFront()
        {
            CardFlip cardFlip = cards.Last().GetComponent<CardFlip>();
            // No swipe while the top card is mid-flip; the guard flag is released at once so the
            // next swipe can try again.
            if (cardFlip.Flipping)
            {
                animatingSwipe = false;
                return;
            }

            GameObject bottomCard = cards.First();
            GameObject topCard = cards.Last();

            // Sign follows the fan side, so the incoming card starts 15 units off on that side and
            // 5 units nearer in z.
            float carouselDirection = carouselToLeft ? 15 : -15;

            // The card jumps to the start point and copies the top card's scale, then glides onto
            // the top slot over 0.49 s.
            bottomCard.transform.localPosition = new Vector3(topCard.transform.localPosition.x + carouselDirection, topCard.transform.localPosition.y, topCard.transform.localPosition.z - 5f);
            bottomCard.transform.localScale = new Vector3(topCard.transform.localScale.x, topCard.transform.localScale.y, topCard.transform.localScale.z);
            bottomCard.transform.DOLocalMove(new Vector3(topCard.transform.localPosition.x, topCard.transform.localPosition.y, topCard.transform.localPosition.z), 0.49f).SetEase(Ease.InOutQuad);

            // Moves it to the end of the list, making it the new top.
            cards.Remove(bottomCard);
            cards.Add(bottomCard);

            float offsetToStore = carouselToLeft ? -carouselOffsetX : carouselOffsetX;

            // i counts from the top card down: i = 0 is the top and cardIdx walks the list
            // backwards.
            for (var i = 0; i < cards.Count; ++i)
            {
                int cardIdx = cards.Count - (1 + i);
                GameObject card = cards[cardIdx];
                // With carouselScaleFactor 0.01 and carouselOffsetX 0.5, the card three below the
                // top gets scale 0.97 and x 1.5; its negated x scale mirrors it like the carousel
                // layout.
                float scale = 1.0f - (i * carouselScaleFactor);
                float newX = i * offsetToStore;
                Vector3 position = new Vector3(newX, 0, bottomOfDeckZ + (cardGapZ * i));
                Vector3 cardScale = new Vector3(-scale, scale, 1);
                // The incoming card already has its own move, so only the others are tweened.
                if (card != bottomCard)
                {
                    card.transform.DOLocalMove(position, 0.10f).SetEase(Ease.InOutCirc);
                    card.transform.DOScale(cardScale, 0.10f).SetEase(Ease.InOutCirc);
                }
                card.GetComponent<CardFlip>().SetSortOder(cardIdx, false);
            }
            // After 0.5 s, just past the 0.49 s move, the layout is snapped exactly and swipes are
            // allowed again.
            this.Invoke(() =>
            {
                animatingSwipe = false;
                // referesh carousel
                PositionForCarousel(carouselToLeft);
            }, 0.5f);
        }

        public void ScrollCard()
        {
            // Rotates the list only, top to bottom; nothing is moved on screen.
            GameObject tempCard = cards.Last();
            cards.Remove(tempCard);
            cards.Insert(0, tempCard);
        }

        // -========================================================================================-    
        private void SwipeTopCardToBack()
        {
            CardFlip cardFlip = cards.Last().GetComponent<CardFlip>();
            if (cardFlip.Flipping)
            {
                animatingSwipe = false;
                return;
            }

            // The old top card flies off sideways and 5 units back over 0.49 s while it becomes
            // index 0 in the list.
            GameObject topCard = cards.Last();

            float offsetToStore = carouselToLeft ? -carouselOffsetX : carouselOffsetX;
            float carouselDirection = carouselToLeft ? 15 : -15;

            topCard.transform.DOLocalMove(new Vector3(topCard.transform.localPosition.x + carouselDirection, topCard.transform.localPosition.y, topCard.transform.localPosition.z - 5f), 0.49f).SetEase(Ease.InOutQuad);
            cards.Remove(topCard);
            cards.Insert(0, topCard);

            // Same carousel target layout as SwipeBottomCardToFront, but the shift waits 0.25 s so
            // the leaving card clears first. Sort orders are left to the deferred
            // PositionForCarousel.
            for (var i = 0; i < cards.Count; ++i)
            {
                int cardIdx = cards.Count - (1 + i);
                GameObject card = cards[cardIdx];
                float scale = 1.0f - (i * carouselScaleFactor);
                float newX = i * offsetToStore;
                Vector3 position = new Vector3(newX, 0, bottomOfDeckZ + (cardGapZ * i));
                Vector3 cardScale = new Vector3(-scale, scale, 1);

                if (card != topCard)
                {
                    card.transform.DOLocalMove(position, 0.10f).SetDelay(0.25f).SetEase(Ease.InOutCirc);
                    card.transform.DOScale(cardScale, 0.10f).SetDelay(0.25f).SetEase(Ease.InOutCirc);
                }
            }
            this.Invoke(() =>
            {
                animatingSwipe = false;
                // referesh carousel
                PositionForCarousel(carouselToLeft);
            }, 0.5f);
        }

        // -========================================================================================-    
        [ExposeMethodInEditor()]
        public void PositionForCarousel(bool toLeft)
        {
            // Also records the fan side that later swipes read.
            carouselToLeft = toLeft;
            float offsetToStore = carouselToLeft ? -carouselOffsetX : carouselOffsetX;
            for (var i = 0; i < cards.Count; ++i)
            {
                int cardIdx = cards.Count - (1 + i);
                GameObject card = cards[cardIdx];
                float scale = 1.0f - (i * carouselScaleFactor);
                // The clamp keeps deep cards visible: with factor 0.01 the 150th card down would
                // get -0.5 and is held at 0.001.
                scale = Mathf.Clamp(scale, 0.001f, 10f);
                float newX = i * offsetToStore;
                card.transform.localPosition = new Vector3(newX, 0, bottomOfDeckZ + (cardGapZ * i));
                // Positions apply now, but the mirrored scale lands 0.1 s later, after any 0.10 s
                // swipe scale tween has finished.
                this.Invoke(() =>
                {
                    card.transform.localScale = new Vector3(-scale, scale, 1);
                }, 0.1f);
            }
            // Sort order follows list index, so the bottom card gets 0 and the top card gets Count
            // - 1.
            for (int i = 0; i < cards.Count; ++i)
            {
                cards[i].GetComponent<CardFlip>().SetSortOder(i, false);
            }
        }

        /// <summary>
        /// Stacks the cards upward in y with the top card at y 0 and each lower card one
        /// gameplayOffsetY higher. x is kept, and the scale is not mirrored, unlike the carousel.
        /// </summary>
        public void PositionForGameplay()
        {
            // External function for setting the position of each object within the deck when its ready for gameplay
            for (int i = 0; i < cards.Count; ++i)
            {
                int cardIdx = cards.Count - (1 + i);
                GameObject card = cards[cardIdx];
                float scale = 1.0f - (i * carouselScaleFactor);
                scale = Mathf.Clamp(scale, 0.001f, 10f);
                float newY = i * gameplayOffsetY;
                card.transform.localPosition = new Vector3(card.transform.localPosition.x, newY, bottomOfDeckZ + (cardGapZ * i));
                // Scale is applied after 0.1 s, as in PositionForCarousel.
                this.Invoke(() =>
                {
                    card.transform.localScale = new Vector3(scale, scale, 1);
                }, 0.1f);
            }
            for (int i = 0; i < cards.Count; ++i)
            {
                cards[i].GetComponent<CardFlip>().SetSortOder(i, false);
            }
        }

        // -========================================================================================-    
        [ExposeMethodInEditor()]
        public void Deal(UnityAction callback)
        {
            // Cards start 0.1 s apart from the bottom up. The top card starts last and all tweens
            // last 0.7 s, so its completion marks the end: 10 cards take 0.9 + 0.7 = 1.6 s.
            Tweener lastTweener = null;
            for (int i = 0; i < cards.Count; ++i)
            {
                // The move is relative, which undoes PositionForDeal's offset and still combines
                // with any other relative tween on the same card.
                lastTweener = cards[i].transform.DOBlendableLocalMoveBy(new Vector3(-preDealOffset.x, -preDealOffset.y, -preDealOffset.z), 0.7f).SetDelay(i * 0.1f).SetEase(Ease.InOutSine);
            }
            lastTweener.OnComplete(() =>
            { callback.Invoke(); });
        }

        // -========================================================================================-    
        public void Activate()
        {
            foreach (var card in cards)
            {
                card.GetComponent<Card3D>().Activate();
            }
        }

        // -========================================================================================-    
        public void Deactivate()
        {
            foreach (var card in cards)
            {
                card.GetComponent<Card3D>().Deactivate();
            }
        }

        // -========================================================================================-    
        // Return the card instance at the top of the deck
        public Card3D TopCard()
        {
            if (cards.Count == 0) return null;
            Card3D card = cards.Last().GetComponent<Card3D>();
            return card;
        }

        // -========================================================================================-    
        // Return the card instance at the bottom of the deck
        public Card3D BottomCard()
        {
            if (cards.Count == 0) return null;
            Card3D card = cards.First().GetComponent<Card3D>();
            return card;
        }

        // -========================================================================================-    
        // Remove all the cards from the deck
        [ExposeMethodInEditor()]
        public void DestroyDeck()
        {
            CardPool cardPool = FindObjectOfType<CardPool>();
            // Each card's video is stopped and its pending tweens killed before it goes back to
            // the pool, so no tween keeps moving a card after release.
            cards.ForEach(x => { x.GetComponent<Card3D>().StopVideo(); x.transform.DOKill(); cardPool.ReleaseCard(x); });
            // Remove UnityAction<Category> After which the receieving class cann add it again
            selected.RemoveAllListeners();
            cards.Clear();
        }

        // -========================================================================================-    
        // Animate the top card flipping
        [ExposeMethodInEditor()]
        public void FlipTopCard(bool playVideo)
        {
            // Does nothing on an empty deck. The video starts before the flip animation.
            if (cards.Count == 0) return;
            GameObject card = cards.Last();
            CardFlip cardFlip = card.GetComponent<CardFlip>();
            if (playVideo)
            {
                Card3D carCard = card.GetComponent<Card3D>();
                carCard.PlayVideo();
            }
            cardFlip.Flip();
        }

        // -========================================================================================-    
        // Animate the top card moving to the bottom of the deck
        [ExposeMethodInEditor()]
        public void MoveCardToBottom()
        {
            if (cards.Count == 0) return;
            GameObject card = cards.Last();
            // The flip check decides timing only: a face-down top card is flipped first, and the
            // move waits cardFlip.speed seconds.
            if (card == null) return;
            CardFlip cardFlip = card.GetComponent<CardFlip>();
            if (cardFlip.faceUp)
            {
                ActuallyMoveCardToBottom();
            }
            else
            {
                cardFlip.Flip();
                // Called by name through Invoke, so renaming ActuallyMoveCardToBottom breaks this
                // call without a compile error.
                Invoke("ActuallyMoveCardToBottom", cardFlip.speed);
            }
        }

        // -========================================================================================-    
        private void ActuallyMoveCardToBottom()
        {
            if (cards.Count == 0) return;
            GameObject card = cards.Last();
            CardFlip cardFlip = card.GetComponent<CardFlip>();
            // The moved card animates itself via MoveToBottomOfDeck; the list is then rotated so
            // it becomes index 0.
            cardFlip.MoveToBottomOfDeck(bottomOfDeckZ);
            // .. also update the list to keep track of card order ..
            cards.Remove(card);
            cards.Insert(0, card);
            Card3D card3d = card.GetComponent<Card3D>();
            card3d.StopVideo();
            float delay = 0.7f;
            // .. and animate all cards because their position has changed ...                    
            for (int i = 0; i < cards.Count; ++i)
            {
                GameObject c = cards[i];
                if (c != card)
                {
                    c.transform.DOBlendableLocalMoveBy(new Vector3(0, 0, -cardGapZ), 0.1f).SetDelay(delay);
                    c.GetComponent<CardFlip>().SetSortOder(i, true);
                }
            }
        }

        // -========================================================================================- 
        // Animate the bottom card moving to the top of the deck
        [ExposeMethodInEditor()]
        public void MoveCardToTop()
        {
            if (cards.Count == 0) return;
            // The face-up check is on the current top card, which is flipped face down before the
            // bottom card is brought up over it.
            GameObject card = cards.Last();
            CardFlip cardFlip = card.GetComponent<CardFlip>();
            if (cardFlip.faceUp)
            {
                cardFlip.Flip();
                // Also invoked by name, as with ActuallyMoveCardToBottom.
                Invoke("ActuallyMoveCardToTop", cardFlip.speed);
            }
            else
            {
                ActuallyMoveCardToTop();
            }
        }

        // -========================================================================================- 
        [ExposeMethodInEditor()]
        public void MoveCardToTopFaceup()
        {
            if (cards.Count == 0) return;
            // Same as MoveCardToTop, except the current top card is made face up instead of face
            // down before the move.
            GameObject card = cards.Last();
            CardFlip cardFlip = card.GetComponent<CardFlip>();
            if (cardFlip.faceUp)
            {
                ActuallyMoveCardToTop();
            }
            else
            {
                cardFlip.Flip();
                Invoke("ActuallyMoveCardToTop", cardFlip.speed);
            }
        }

        // -========================================================================================- 
        [ExposeMethodInEditor()]
        public void WinCard()
        {
            if (cards.Count == 0) return;
            // A face-up top card is flipped first, and the new card appears after cardFlip.speed
            // seconds.
            GameObject card = cards.Last();
            CardFlip cardFlip = card.GetComponent<CardFlip>();
            if (cardFlip.faceUp)
            {
                cardFlip.Flip();
                Invoke("ActuallyWinACard", cardFlip.speed);
            }
            else
            {
                ActuallyWinACard();
            }
        }

        // -========================================================================================- 
        public void WinCard(CardDeck3D opponent, bool moveTopCardToBottom=true)
        {
            // Takes the opponent's top card and puts it at the bottom of this deck. Only the list,
            // owner, listeners, sort order and parent change; nothing is tweened here.
            if (opponent == null) return;
            Card3D topCard = TopCard();
            Card3D opponentCard = opponent.TopCard();
            if ( opponentCard == null) return;
            opponent.RemoveCard(opponentCard);
            // Drops the card's links to the opponent's event and forwards it into this deck's
            // event instead.
            opponentCard.selected.RemoveAllListeners();
            opponentCard.selected.AddListenerOnce(selected.Invoke);
            opponentCard.SetOwner(playerNum);
            opponentCard.GetComponent<CardFlip>().SetSortOder(cards.Count+1, false);
            // Passing true keeps its world position, so it stays on screen where it was until a
            // later layout call moves it.
            opponentCard.transform.SetParent(this.transform,true);
            cards.Insert(0, opponentCard.gameObject);
            // This deck's old top card is reinserted at index 0 after the won card, so it ends up
            // underneath: the order from the bottom becomes old top, won card, then the rest.
            if ( moveTopCardToBottom && topCard != null)
            {
                cards.Remove(topCard.gameObject);
                cards.Insert(0, topCard.gameObject);
            }
        }

        // -========================================================================================- 
        public void KeepCard()
        {
            // Rotates top to bottom in the list only, with no animation.
            Card3D topCard = TopCard();            
            if ( topCard != null)
            {                
                cards.Remove(topCard.gameObject);
                cards.Insert(0, topCard.gameObject);
            }
        }
 
        // -========================================================================================- 
        public void RemoveCard(Card3D card)
        {
            // Removes the object from the list only; it stays parented and is not returned to the
            // pool.
            if (card == null) return;
            if (card.gameObject == null) return;
            if (cards == null || cards.Count == 0) return;
            cards.Remove(card.gameObject);
        }


        // -========================================================================================-    
        void ActuallyWinACard()
        {
            // The new card starts 20 units up and right of its slot and is moved in by MoveHome.
            Vector3 popOffsetStart = new Vector3(20, 20, 0);

            // Instantiated from the prefab rather than claimed from the CardPool, and shown face
            // up at once by flipping without animation.
            GameObject cardPrefabInstance = Instantiate(cardPrefab);
            CardFlip cardFlip = cardPrefabInstance.GetComponent<CardFlip>();
            cardFlip.FlipWithoutAnimation();
            cardFlip.SetSortOder(cards.Count, true);
            cardPrefabInstance.transform.SetParent(this.transform, true);
            cardPrefabInstance.transform.localScale = Vector3.one;
            // Its slot is the next one above the current top: z = bottomOfDeckZ - cardGapZ *
            // Count, the same formula as Populate.
            cardPrefabInstance.transform.localPosition = new Vector3(0, 0, bottomOfDeckZ + (-cardGapZ * cards.Count)) + popOffsetStart;
            cards.Add(cardPrefabInstance);
            cardFlip.MoveHome();
        }

        // -========================================================================================-    
        void ActuallyMoveCardToTop()
        {
            if (cards.Count == 0) return;
            // The bottom card is sent to just above the current top's z via MoveToTopOfDeck, then
            // moved to the end of the list.
            GameObject card = cards.First();
            GameObject topcard = cards.Last();
            CardFlip cardFlip = card.GetComponent<CardFlip>();
            cardFlip.MoveToTopOfDeck(topcard.transform.localPosition.z, cards.Count);
            // .. also update the list to keep track of card order ..
            cards.Remove(card);
            cards.Add(card);
            // .. and animate all cards because their position has changed ...                    
            for (int i = 0; i < cards.Count; ++i)
            {
                GameObject c = cards[i];
                if (c != card)
                {
                    c.transform.DOBlendableLocalMoveBy(new Vector3(0, 0, cardGapZ), 0.1f).SetDelay(0.7f);
                    c.GetComponent<CardFlip>().SetSortOder(i, true);
                }
            }
        }
    }
}
