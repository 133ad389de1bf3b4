/*
 * Drives one on-screen card slot: it shows a mini card image with its durability, fading, foil,
 * status and ability effects, and turns pointer and vertical-pan input into InputEventsHandler
 * calls with matching sounds and particles. Awake caches the slot's rest position and creates
 * every effect instance once, and later calls only switch them on or off. DisplayMiniCardInSlot
 * stores the UI card that UpdateSpecialSlot and SetActivityState read, while ZoomCard reads the
 * session card held by LogicSlot instead. EnablePan attaches or detaches the pan handlers on the
 * UiVerticalPanTrigger, and SimulatePan replays the same panned sequence by tween.
 */
using System.Collections;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Session;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Assets.Scripts.Mono.Session
{
	public abstract class GraphicSlot : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
	{
		/// <summary>
		/// Same offset that SetSlotPosition applies literally when a slot is lowered for a heavy
		/// card.
		/// </summary>
		private const float NotActivableOffsetPosY = -20f;
		public Image CardInSlotImage;
		public Image SighEquip;
		public GameObject ActivableLayout;
		public GameObject DurabilityArea;
		public GameObject DurabilityActiveSlot;
		public GameObject DurabilityUnactiveSlot;
		public TextMeshProUGUI DurabilityText;
		public GameObject FadingArea;
		public GameObject FadingActiveSlot;
		public GameObject FadingUnactiveSlot;
		public TextMeshProUGUI FadingText;
		public GameObject FreezeArea;
		public GameObject CurseArea;
		public GameObject FoilIndicator;
		private Card _uiLogicCard;
		private RectTransform _rectTransform;
		private Vector2 _initialAnchoredPosition;
		private UiVerticalPanTrigger _verticalPanTrigger;
		private GameObject _counterFx;
		private GameObject _doubleStrikeFx;
		private ParticleSystem _pannedFx;
		private ParticleSystem _pannedLoopingFx;
		private ParticleSystem _crushFx;
		/// <summary>
		/// Static, so every slot shares one pair of materials: the first slot to wake while they
		/// are null loads them, and destroying any slot clears them, so the next Awake loads them
		/// again.
		/// </summary>
		private static Material _activableLayoutMaterial;
		private static Material _tuggingLayoutMaterial;
		public abstract SlotType Type { get; }
		public Slot LogicSlot { get; set; }
		public Card UiLogicCard
		{
			get
			{
				return _uiLogicCard;
			}
		}
		public Card SessionLogicCard
		{
			get
			{
				return LogicSlot.Card;
			}
		}
		public bool HoldsCard
		{
			get
			{
				return _uiLogicCard != null;
			}
		}
		public bool IsHighlighted { get; private set; }
		public bool IsCardZoomed { get; private set; }
		/// <summary>
		/// Durability takes priority; otherwise the fading text is returned even when the fading
		/// area is hidden.
		/// </summary>
		public virtual TextMeshProUGUI CurrentUsesText
		{
			get
			{
				if (DurabilityArea.activeSelf)
				{
					return DurabilityText;
				}
				return FadingText;
			}
		}
		public virtual GameObject CurrentUsesArea
		{
			get
			{
				if (DurabilityArea.activeSelf)
				{
					return DurabilityArea;
				}
				return FadingArea;
			}
		}
		/// <summary>
		/// The rest position must be read here before anything moves the slot, because
		/// SetSlotPosition always offsets from it rather than from the current position.
		/// </summary>
		private void Awake()
		{
			_rectTransform = GetComponent<RectTransform>();
			_initialAnchoredPosition = _rectTransform.anchoredPosition;
			_verticalPanTrigger = GetComponent<UiVerticalPanTrigger>();
			InitializePannedFx();
			InitializeCrushFx();
			InitializeSlotFx(FreezeArea, "FX_HUD_Slot_Frozen");
			InitializeSlotFx(CurseArea, "FX_HUD_Slot_Cursed");
			_counterFx = InitializeSlotFx(base.gameObject, "FX_HUD_Slot_Counter");
			_doubleStrikeFx = InitializeSlotFx(base.gameObject, "FX_HUD_Slot_DoubleStrike");
			// Freshly created effects start visible, so each one is switched off explicitly; the
			// status sounds in Freeze and Curse do not play because they fire only when turning
			// on.
			Freeze(false);
			Curse(false);
			ActivateCounterFx(false);
			ActivateDoubleStrikeFx(false);
			FoilIndicator.SetActive(false);
			if (_activableLayoutMaterial == null)
			{
				_activableLayoutMaterial = AssetLoadingUtilities.LoadCardMaterial("FX_greenGlow_Available");
				_tuggingLayoutMaterial = AssetLoadingUtilities.LoadCardMaterial("FX_Card2D_Tugging_Layout");
			}
		}
		private void OnDestroy()
		{
			_activableLayoutMaterial = null;
			_tuggingLayoutMaterial = null;
		}
		public void Highlight()
		{
			SighEquip.gameObject.SetActive(true);
			IsHighlighted = true;
		}
		public void Unlight()
		{
			SighEquip.gameObject.SetActive(false);
			IsHighlighted = false;
		}
		/// <summary>
		/// Reads the UI card set by DisplayMiniCardInSlot, so calling it on an empty slot only logs
		/// an error. Fading shows only for a fading card whose count is above zero (a count of 0
		/// hides it). A face-down card hides both counters but leaves the counter and double-strike
		/// effects as they were.
		/// </summary>
		public virtual void UpdateSpecialSlot()
		{
			if (_uiLogicCard == null)
			{
				Debug.LogError("GraphicSlot - The logic card in the logic slot is (already?) null when trying to update the slot icons");
				return;
			}
			if (!_uiLogicCard.FaceDown)
			{
				if (!_uiLogicCard.IsFadingCard() || _uiLogicCard.GetCurrentFading() <= 0)
				{
					HideFadingArea();
				}
				else
				{
					DisplayFadingArea(_uiLogicCard.GetCurrentFading());
				}
				if (!_uiLogicCard.HasRemainingUsagesCount())
				{
					HideDurabilityArea();
				}
				else
				{
					DisplayDurabilityArea(_uiLogicCard.GetRemainingUsagesCount());
				}
				ActivateCounterFx(_uiLogicCard.CardInfo.HasRiposteEffect());
				ActivateDoubleStrikeFx(_uiLogicCard.HasCardAbility(CardAbilities.DoubleStrike));
			}
			else
			{
				HideDurabilityArea();
				HideFadingArea();
			}
		}
		private void DisplayDurabilityArea(int remaining)
		{
			DisplaySpecialArea(DurabilityArea, DurabilityText, remaining, true);
		}
		private void HideDurabilityArea()
		{
			DisplaySpecialArea(DurabilityArea, DurabilityText, 0, false);
		}
		private void DisplayFadingArea(int remaining)
		{
			DisplaySpecialArea(FadingArea, FadingText, remaining, true);
		}
		private void HideFadingArea()
		{
			DisplaySpecialArea(FadingArea, FadingText, 0, false);
		}
		/// <summary>
		/// Hiding never writes the text, so the last number stays in the hidden label.
		/// </summary>
		protected void DisplaySpecialArea(GameObject slotArea, TextMeshProUGUI slotText, int slotInfo, bool on)
		{
			slotArea.SetActive(on);
			if (slotText != null && on)
			{
				slotText.text = slotInfo.ToString();
			}
		}
		public virtual void DisplayMiniCardInSlot(Sprite sprite, Card logicCard)
		{
			CardInSlotImage.sprite = sprite;
			CardInSlotImage.gameObject.SetActive(true);
			// Must be stored before UpdateSpecialSlot, which reads it.
			_uiLogicCard = logicCard;
			FoilIndicator.SetActive(logicCard.IsFoil);
			UpdateSpecialSlot();
		}
		public virtual void HideMiniCard()
		{
			CardInSlotImage.sprite = null;
			CardInSlotImage.gameObject.SetActive(false);
			HideDurabilityArea();
			HideFadingArea();
			_uiLogicCard = null;
			FoilIndicator.SetActive(false);
			// Also disables panning and puts the slot back at its rest position.
			SetEmptyState();
			ActivateCounterFx(false);
			ActivateDoubleStrikeFx(false);
		}
		/// <summary>
		/// Uses the session card from LogicSlot, not the UI card, and sets IsCardZoomed only when
		/// there is a card; UnzoomCard clears the flag but does not hide the zoomed card.
		/// </summary>
		public void ZoomCard(GraphicCard3d zoomedCard)
		{
			if (SessionLogicCard != null)
			{
				IsCardZoomed = true;
				zoomedCard.Initialize(SessionLogicCard);
				zoomedCard.gameObject.SetActive(true);
			}
		}
		public void UnzoomCard()
		{
			IsCardZoomed = false;
		}
		/// <summary>
		/// A fading card always gets the active counter backgrounds whatever its status. Example:
		/// Heavy makes the image grey, lowers the slot by 20 and shows the inactive backgrounds
		/// unless the card fades; AlreadyUsedThisTurn greys the image but keeps the slot at rest.
		/// </summary>
		public virtual void SetActivityState(CardActivationStatus activationStatus)
		{
			bool active = activationStatus == CardActivationStatus.Activable || _uiLogicCard.IsFadingCard();
			bool heavy = activationStatus == CardActivationStatus.Heavy;
			bool greyed = heavy || activationStatus == CardActivationStatus.AlreadyUsedThisTurn;
			CardInSlotImage.color = (greyed ? Color.grey : Color.white);
			SetSlotPosition(heavy);
			DurabilityActiveSlot.SetActive(active);
			DurabilityUnactiveSlot.SetActive(!active);
			FadingActiveSlot.SetActive(active);
			FadingUnactiveSlot.SetActive(!active);
		}
		public void ActivateInteraction(bool on)
		{
			// Only on an actual change of pan authorization is the slot put back up and the
			// release sound played, so repeated calls with the same value stay silent.
			if (IsPanAuthorized != on)
			{
				SetSlotPosition(false);
				SoundManager.Instance.PlaySound(GameSound.GameSessionPullbackRelease);
			}
			EnablePan(on);
			ActivableLayout.SetActive(on);
			StopPanFx();
		}
		public virtual void SetEmptyState()
		{
			EnablePan(false);
			ActivableLayout.SetActive(false);
			SetSlotPosition(false);
		}
		private void SetSlotPosition(bool slotDown)
		{
			// Always computed from the cached rest position, so repeated calls never add up.
			_rectTransform.anchoredPosition = new Vector2(_initialAnchoredPosition.x, _initialAnchoredPosition.y + (slotDown ? -20f : 0f));
		}
		public void ApplyStatus(CardStatus status)
		{
			Freeze(status.Has(CardStatus.Frozen));
			Curse(status.Has(CardStatus.Cursed));
		}
		private void Freeze(bool on)
		{
			// Comparing with the current state keeps the effect and its sound from restarting when
			// the status is reapplied unchanged.
			if (FreezeArea.activeSelf != on)
			{
				ActivateSlotFx(FreezeArea, on);
				if (on)
				{
					SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsItemFreeze);
				}
			}
		}
		private void Curse(bool on)
		{
			if (CurseArea.activeSelf != on)
			{
				ActivateSlotFx(CurseArea, on);
				if (on)
				{
					SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsItemCursed);
				}
			}
		}
		/// <summary>
		/// Includes inactive children and keeps the first particle system marked as looping;
		/// PlayPanFx toggles that one to choose between a single shine and a continuous one.
		/// </summary>
		private void InitializePannedFx()
		{
			ParticleSystem particleSystem = AssetBundleManager.LoadAssetSync<ParticleSystem>(EAssetBundle.fx, "FX_HUD_Slot_Shine");
			_pannedFx = Object.Instantiate(particleSystem);
			_pannedFx.transform.SetParentAsOrigin(base.transform);
			ParticleSystem[] componentsInChildren = _pannedFx.gameObject.GetComponentsInChildren<ParticleSystem>(true);
			ParticleSystem[] array = componentsInChildren;
			foreach (ParticleSystem particleSystem2 in array)
			{
				if (particleSystem2.loop)
				{
					_pannedLoopingFx = particleSystem2;
					break;
				}
			}
		}
		public void PlayPanFxOnce()
		{
			PlayPanFx(false);
		}
		private void PlayPanFx(bool loop)
		{
			_pannedLoopingFx.loop = loop;
			_pannedFx.Play();
		}
		private void StopPanFx()
		{
			if (_pannedFx != null)
			{
				_pannedFx.Stop();
			}
		}
		private void InitializeCrushFx()
		{
			GameObject gameObject = AssetLoadingUtilities.LoadFxPrefab("FX_HUD_Slot_Crush");
			if (gameObject != null)
			{
				GameObject gameObject2 = Object.Instantiate(gameObject);
				gameObject2.transform.SetParentAsOrigin(base.transform);
				// Puts the whole effect on the slot's layer.
				gameObject2.SetLayerRecursively(base.gameObject.layer);
				_crushFx = gameObject2.GetComponentInChildren<ParticleSystem>();
				if (_crushFx == null)
				{
					Debug.LogError("GraphicSlot :: Crush Fx instance > Cannot find the particle system!", gameObject2);
				}
			}
		}
		public void ActivateCrushFx(bool on)
		{
			if (on)
			{
				_crushFx.Play();
			}
			else
			{
				_crushFx.Stop();
			}
		}
		private void ActivateCounterFx(bool on)
		{
			ActivateSlotFx(_counterFx, on);
		}
		private void ActivateDoubleStrikeFx(bool on)
		{
			ActivateSlotFx(_doubleStrikeFx, on);
		}
		/// <summary>
		/// The instance is parented without keeping world position, offset by -1 on local z, reset
		/// to unit scale and given the parent's layer.
		/// </summary>
		private static GameObject InitializeSlotFx(GameObject parent, string fxName)
		{
			GameObject gameObject = Object.Instantiate(AssetLoadingUtilities.LoadFxPrefab(fxName));
			gameObject.transform.SetParent(parent.transform);
			gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
			gameObject.transform.localScale = Vector3.one;
			gameObject.SetLayerRecursively(parent.layer);
			return gameObject;
		}
		/// <summary>
		/// The object is enabled before its particles start and disabled only after they are
		/// stopped; Play and Stop with true include child particle systems.
		/// </summary>
		private static void ActivateSlotFx(GameObject fx, bool on)
		{
			if (on)
			{
				fx.SetActive(true);
			}
			ParticleSystem componentInChildren = fx.GetComponentInChildren<ParticleSystem>();
			if (componentInChildren != null)
			{
				if (on)
				{
					componentInChildren.Play(true);
				}
				else
				{
					componentInChildren.Stop(true);
				}
			}
			if (!on)
			{
				fx.SetActive(false);
			}
		}
		/// <summary>
		/// Moves the slot by pan on y over 0.8 seconds; iTween then calls SimulatedPanEndedHandler
		/// by name on this object with graphicEvent, so that method's name and parameter must stay
		/// in step with this hash.
		/// </summary>
		public void SimulatePan(float pan, GraphicEvent graphicEvent)
		{
			Vector3 amount = new Vector3(0f, pan, 0f);
			Hashtable args = iTween.Hash("amount", amount, "time", 0.8f, "oncomplete", "SimulatedPanEndedHandler", "oncompleteparams", graphicEvent);
			iTween.MoveBy(base.gameObject, args);
		}
		/// <summary>
		/// While pan is authorized the six pan handlers are attached and the invalid-pan handler is
		/// detached; revoking swaps them back. The guard keeps a listener from being added twice
		/// for the same state.
		/// </summary>
		private void EnablePan(bool on)
		{
			if (IsPanAuthorized != on)
			{
				_verticalPanTrigger.AuthorizePan = on;
				if (on)
				{
					_verticalPanTrigger.PanBegan.AddListener(PanBeganHandler);
					_verticalPanTrigger.Pan.AddListener(PanHandler);
					_verticalPanTrigger.Panned.AddListener(PannedHandler);
					_verticalPanTrigger.UnPanned.AddListener(UnPannedHandler);
					_verticalPanTrigger.PanRelease.AddListener(PanReleaseHandler);
					_verticalPanTrigger.PannedAndReleased.AddListener(PannedReleasedHandler);
					_verticalPanTrigger.InvalidPan.RemoveListener(InvalidPannedHandler);
				}
				else
				{
					_verticalPanTrigger.PanBegan.RemoveListener(PanBeganHandler);
					_verticalPanTrigger.Pan.RemoveListener(PanHandler);
					_verticalPanTrigger.Panned.RemoveListener(PannedHandler);
					_verticalPanTrigger.UnPanned.RemoveListener(UnPannedHandler);
					_verticalPanTrigger.PanRelease.RemoveListener(PanReleaseHandler);
					_verticalPanTrigger.PannedAndReleased.RemoveListener(PannedReleasedHandler);
					_verticalPanTrigger.InvalidPan.AddListener(InvalidPannedHandler);
				}
			}
		}
		private bool IsPanAuthorized
		{
			get
			{
				return _verticalPanTrigger != null && _verticalPanTrigger.AuthorizePan;
			}
		}
		public void OnClick()
		{
			InputEventsHandler.OnSlotTapped(this);
		}
		private void PanBeganHandler()
		{
			InputEventsHandler.OnSlotPanBegan(this);
			SoundManager.Instance.PlaySound(GameSound.GameSessionPullbackStart);
		}
		private void PannedHandler()
		{
			PlayPanFx(true);
			SoundManager.Instance.PlaySound(GameSound.GameSessionPullbackReady);
		}
		private void PanHandler(float ratio)
		{
			// The pull ratio is scaled to a whole-number percentage rounded up, e.g. 0.423 gives
			// 42.3 and sends 43.
			SoundManager.Instance.SetRtpc(GlobalConstants.PullbackRtpc, (uint)Mathf.CeilToInt(ratio * 100f));
		}
		private void UnPannedHandler()
		{
			StopPanFx();
		}
		private void PanReleaseHandler()
		{
			SoundManager.Instance.PlaySound(GameSound.GameSessionPullbackRelease);
		}
		private void PannedReleasedHandler()
		{
			StopPanFx();
			InputEventsHandler.OnSlotPanned(this);
			SoundManager.Instance.PlaySound(GameSound.GameSessionPullbackTriggered);
		}
		/// <summary>
		/// Plays the looping shine and ready sound as a real pan would, then after 0.35 seconds
		/// ends the graphic event before returning the slot to rest.
		/// </summary>
		private void SimulatedPanEndedHandler(GraphicEvent graphicEvent)
		{
			PannedHandler();
			StartCoroutine(CoResetSlotPositionAfter(0.35f, graphicEvent));
		}
		private void InvalidPannedHandler()
		{
			InputEventsHandler.OnSlotInvalidPanned(this);
		}
		public void OnPointerDown(PointerEventData eventData)
		{
			InputEventsHandler.OnSlotDown(this);
			// Swaps the glow to the tugging look while the pointer is held; OnPointerUp swaps back
			// to the available glow.
			SetActivableLayoutMaterial(_tuggingLayoutMaterial);
		}
		public void OnPointerUp(PointerEventData eventData)
		{
			InputEventsHandler.OnSlotUp(this);
			SetActivableLayoutMaterial(_activableLayoutMaterial);
		}
		private void SetActivableLayoutMaterial(Material mat)
		{
			RawImage component = ActivableLayout.GetComponent<RawImage>();
			if (component != null)
			{
				component.material = mat;
			}
			else
			{
				Debug.LogWarningFormat("GraphicSlot {0} - no RawImage on ActivableLayout!", new object[1] { Type.ToString() });
			}
		}
		private IEnumerator CoResetSlotPositionAfter(float seconds, GraphicEvent graphicEvent)
		{
			// graphicEvent.OnEventDone runs first; the position reset, sound and effect stop
			// follow it.
			yield return StartCoroutine(CoDelayGraphicEventEnd(seconds, graphicEvent));
			SetSlotPosition(false);
			SoundManager.Instance.PlaySound(GameSound.GameSessionPullbackTriggered);
			if (_pannedFx != null)
			{
				_pannedFx.Stop();
			}
		}
		private static IEnumerator CoDelayGraphicEventEnd(float seconds, GraphicEvent graphicEvent)
		{
			yield return new WaitForSeconds(seconds);
			graphicEvent.OnEventDone();
		}
	}
}
