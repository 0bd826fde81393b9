/*
 * Drives the on-screen view of one Card. Populate fills each matching CardValueUI child, loads the
 * image, shows either the stats panel or the locked panel, and hands the card to every
 * VehicleDescriptionUI child. Tapping a stat briefly locks all stat buttons, records the choice on
 * the Card and raises selected with that stat. HighlightStat colours the chosen stat after a round
 * and remembers it, so ChangeHighlight can recolour it later.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
	public class Card3D : MonoBehaviour
	{
		public CategorySelected selected = new CategorySelected();
		public List<CardValueUI> values;
		public CardImage cardImage;
		public Card card;
		public CardValueUI lastSelectedValue;
		public String videoPath = "Videos/";
		public bool garageCard;
		public GameObject visualsContainer;
		public GameObject statsContainer;
		public GameObject lockedContainer;
		public Button jaguarLockedButton;
		public Button solnoNorLockedButton;
	  
		VehicleDescriptionUI[] vehicleDescriptions;

		int owner;
		RenderTexture renderTexture;

		public void Awake()
		{
			values = GetComponentsInChildren<CardValueUI>().ToList();

			// Each child's selected event forwards that child's own stat to SelectedStatButton.
			values.ForEach(x => x.selected.AddListenerOnce(() =>
			{
				SelectedStatButton(x.stat);
			}));

			vehicleDescriptions = GetComponentsInChildren<VehicleDescriptionUI>();

			// The child Canvas gets Camera.main as its worldCamera once, at wake time.
			GetComponentInChildren<Canvas>().worldCamera = Camera.main;

			jaguarLockedButton.onClick.AddListenerOnce(OnLockedButton);
			solnoNorLockedButton.onClick.AddListenerOnce(OnLockedButton);
		}

		void Update()
		{
			// Outside the garage, the visuals hide whenever the card sits more than 0.2 along
			// local z and reappear once it is back within that.
			if (!garageCard && transform.localPosition.z > 0.2f)
			{
				visualsContainer.gameObject.SetActive(false);
				return;
			}
			else if(!garageCard)
			{
				visualsContainer.gameObject.SetActive(true);
			}
		}

		public void SetOwner(int owner)
		{
			this.owner = owner;

			values.ForEach(x =>
			{
				// Only owner 0 can press stat buttons, and any other owner sets permenantLock on
				// all of them.
				x.permenantLock = owner != 0;
			});
		}

		public void Activate()
		{

		}

		public void Deactivate()
		{

		}

		public void HighlightStat(CardStat stat, Color color)
		{
			foreach (var cardValueUI in values)
			{
				cardValueUI.locked = true;
				// Every stat button is locked and has Reset scheduled after 5 s. Only the button
				// matching stat is coloured and remembered.
				cardValueUI.Invoke("Reset", 5f);

				if (cardValueUI.stat.Equals(stat))
				{
					cardValueUI.Highlight(color);
					lastSelectedValue = cardValueUI;
				}
			}
		}

		public void ChangeHighlight(Color color)
		{
			if (lastSelectedValue == null) return;
			lastSelectedValue.Highlight(color);
		}

		public void PlayVideo()
		{
			cardImage.Play();
		}

		public void StopVideo()
		{
			cardImage.Stop();
		}

		public void SelectedStatButton(CardStat stat)
		{
			foreach (var cardValueUI in values)
			{
				cardValueUI.locked = true;
				// A tap reschedules Reset after only 0.5 s, compared with the 5 s that
				// HighlightStat uses.
				cardValueUI.Invoke("Reset", .5f);
			}

			// The Card records the index before selected fires, so listeners can read
			// card.selectedCategory.
			card.SelectCategory(stat);

			selected.Invoke(stat);
		}

		public void Populate(Card card)
		{
			this.card = card;

			name = "Card-" + card.vo.brand + "-" + card.vo.model;

			foreach (var cardValue in card.values)
			{
				var ui = values.Find(x => x.stat.Equals(cardValue.category));

				if (ui != null)
				{
					// A zero value shows N/A, matching how Compare treats zero as missing.
					var value = (cardValue.value != 0) ? cardValue.value.ToString() : "N/A";
					ui.Populate(cardValue.category.GetDescription(), value, card.vo);

				}
			}

			cardImage.Load(card.vo);

			// A locked vehicle shows the locked panel in place of its stats.
			if (card.vo.locked)
			{
				statsContainer.gameObject.SetActive(false);
				lockedContainer.gameObject.SetActive(true);
			}
			else
			{
				statsContainer.gameObject.SetActive(true);
				lockedContainer.gameObject.SetActive(false);
			}

			foreach (var vehicleDescriptionUi in vehicleDescriptions)
			{
				vehicleDescriptionUi.Populate(card);
			}
		}

		void OnLockedButton()
		{
			// Only sets the static MyCardsUI.lockedButtonClicked flag for other code to read.
			MyCardsUI.lockedButtonClicked = true;
		}
	}
}
