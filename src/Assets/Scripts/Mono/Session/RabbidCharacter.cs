/*
 * Turns gameplay requests for one board character into Animator parameters and triggers, iTween
 * moves and turns, and particle effects, and it also holds the character's weapon, status effect
 * and touch input. Many requests carry a GraphicEvent. That event is kept in _pendingGraphicEvent
 * until the next animation end callback, or handed to an iTween or coroutine callback, and
 * OnEventDone is called on it when that finishes, so callers can wait on the visuals.
 * _readyForAction is cleared when an attack, hit or lose starts and set again by the animator end
 * callback; idle-changing requests fire their trigger only while it is set. Awake prepares the
 * animator and components, and Start creates the effect objects used later. MarkAsDead stops
 * TriggerAnimationIfAlive from firing any more triggers.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.FX;
using Assets.Scripts.Mono.AssetsLoading;
using System.Collections;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;


namespace Assets.Scripts.Mono.Session
{
    /// <summary>
    /// Awake reads a Collider, a PressGesture and an Animator from this GameObject; only the
    /// Animator is checked for null, so the other two must be present.
    /// </summary>
    public class RabbidCharacter : MonoBehaviour
    {
        // -----------
        //  CONSTANTS
        // -----------
        public const string IdleIndexKey = "IdleIndex";
        /// <summary>
        /// These strings are Animator parameter names. SetTrigger, SetBool and SetInteger look
        /// parameters up by name, so each string must match a parameter in the controller exactly.
        /// </summary>
        public const string StatusIndexKey = "Status";
        public const string ChangeIdleKey = "ChangeIdle";
        private const string WeaponTypeKey = "WeaponType";
        private const string AttackKey = "Attack";
        private const string HitKey = "Hit";
        private const string HitBackKey = "HitBack";
        private const string HitBlockKey = "HitBlock";
        private const string HitIndexKey = "HitIndex";
        private const string SummoningKey = "Summoning";
        private const string HealKey = "Heal";
        private const string WaitingKey = "Waiting";
        private const string WinKey = "Win";
        private const string LoseKey = "Lose";
        private const string SuicideKey = "Suicide";
        public const string InGuardKey = "InGuard";
        private const string GroundedKey = "Grounded";
        private const string XpKey = "XP";
        private const string RewardKey = "Reward";

        private const string DirectionFactorKey = "DirectionFactor";

        /// <summary>
        /// Number of low-hit and back-hit animation variants. PlayHitAnimation picks an index from
        /// 1 up to and including these counts, because the int Random.Range excludes its upper
        /// bound.
        /// </summary>
        private const int HitLowAnimCount = 5;
        private const int HitBackAnimCount = 3;

        
        // ------------------------
        //  INSPECTOR PARAMETERS
        // ------------------------
        public CharacterClassType RabbidClass;
        public Transform WeaponHelper;
        public Transform HeadHelper;
        /// <summary>
        /// Horizontal offset, scaled by _directionFactor, between a board position and where the
        /// character stands. With 20 and a factor of -1, InitPosition, Move and Teleport place the
        /// character 20 units toward negative x of the given position.
        /// </summary>
        public float PositionOffset = 20f;
        public Renderer Costume;
        public Material AlternateMaterial;

        
        // -------------------------
        //  PRIVATE MEMBERS
        // -------------------------
        private Collider _collider;
        private PressGesture _pressGesture;
        private Animator _animator;
        /// <summary>
        /// Sign of the facing direction. Rotate and FaceCamera flip it, and SetDirectionFactor
        /// copies it into the Animator.
        /// </summary>
        private int _directionFactor;
        private GameObject _currentWeapon;
        private FX_Status _statusFx;
        /// <summary>
        /// Event to complete when the next animation ends. It is set by the attack, card-played and
        /// win requests, and cleared by RabbidAnimationEndedHandler.
        /// </summary>
        private GraphicEvent _pendingGraphicEvent;
        private GameObject _moveSmokeFx;
        private GameObject _teleportSmokeFx;
        private GameObject _guardFx;
        private Renderer[] _rabbidRenderers;
        private Renderer[] _weaponRenderers;
        private int _currentPosition;
        /// <summary>
        /// Cleared when an attack, hit or lose animation is requested, and set again when the
        /// AttackEnd, Hit or Lose animation ends.
        /// </summary>
        private bool _readyForAction;
        /// <summary>
        /// Only MarkAsDead clears this flag. After that, triggers sent through
        /// TriggerAnimationIfAlive are dropped.
        /// </summary>
        private bool _isAlive;

        
        // ---------
        // GETTERS
        // ---------
        public bool IsHighlighted
        {
            // Tracks the last value passed to Highlight.
            get; private set;
        }
        public Animator RabbidAnimator
        {
            get { return _animator; }
        }
        public int DirectionFactor
        {
            get { return _directionFactor; }
        }
        public int CurrentPosition
        {
            get { return _currentPosition; }
            set { _currentPosition = value; }
        }
        public bool ToRight
        {
            // A negative factor means the character faces right; a factor of 1 gives false.
            get { return _directionFactor < 0; }
        }
        public bool IsReadyForAction
        {
            get { return _readyForAction; }
        }
        public bool IsAlive
        {
            get { return _isAlive; }
        }
        public bool IsGrounded
        {
            // Reads the Animator flag that SetLoseAnimatorState sets to true.
            get { return _animator.GetBool(GroundedKey); }
        }


        /// <summary>
        /// Also clears the cached weapon renderers so that ActivateRenderers stops touching the
        /// destroyed weapon.
        /// </summary>
        public void DetachWeapon ()
        {
            if (_currentWeapon != null)
            {
                Destroy(_currentWeapon);
            }
            _currentWeapon = null;
            _weaponRenderers = null;
        }
        /// <summary>
        /// Replaces any previous weapon. The local transform is reset so the copy sits exactly on
        /// WeaponHelper with its own scale, and its renderers are cached for ActivateRenderers.
        /// </summary>
        public void AttachWeapon(GameObject weaponPrefab)
        {
            DetachWeapon();
            _currentWeapon = Instantiate(weaponPrefab);
            if (_currentWeapon != null)
            {
                _currentWeapon.transform.parent = WeaponHelper;
                _currentWeapon.transform.localPosition = Vector3.zero;
                _currentWeapon.transform.localRotation = Quaternion.identity;
                _currentWeapon.transform.localScale = Vector3.one;
                _weaponRenderers = _currentWeapon.GetComponentsInChildren<Renderer>();
            }
        }

        /// <summary>
        /// Collects renderers from every child of the parent, so siblings under the same parent are
        /// tinted too, such as the teleport smoke made in Start. Reading Renderer.materials gives
        /// each renderer its own material instances, so the green tint does not spread to other
        /// objects that share the material.
        /// </summary>
        public void Highlight(bool on)
        {
            Renderer[] renderers = transform.parent.GetComponentsInChildren<Renderer>();
            Color highlightColor = (on == true) ? Color.green : Color.white;
            foreach(Renderer r in renderers)
            {
                foreach(Material m in r.materials)
                {
                    m.SetColor("_Color", highlightColor);
                }
            }

            IsHighlighted = on;
        }

        /// <summary>
        /// _rabbidRenderers was gathered in Awake, before the effects and any weapon were made, so
        /// those are handled separately here. The guard effect is only touched through its first
        /// child, which leaves the active state set by ActivateGuardFx alone. _guardFx is created
        /// in Start, so this must not run before Start.
        /// </summary>
        public void ActivateRenderers(bool on)
        {
            // Rabbid
            for (int rdrIndex = 0; rdrIndex < _rabbidRenderers.Length; rdrIndex++)
            {
                _rabbidRenderers[rdrIndex].enabled = on;
            }

            // Weapon
            if (_weaponRenderers != null)
            {
                for (int w = 0; w < _weaponRenderers.Length; w++)
                {
                    _weaponRenderers[w].enabled = on;
                }
            }

            // Guard fx
            if (_guardFx.transform.childCount > 0)
            {
                Transform guardFx = _guardFx.transform.GetChild(0);
                guardFx.gameObject.SetActive(on);
            }
        }

        /// <summary>
        /// Keeps the field and the Animator parameter in step, so animations and position offsets
        /// agree on the facing.
        /// </summary>
        public void SetDirectionFactor (int factor)
        {
            _directionFactor = factor;
            _animator.SetInteger(DirectionFactorKey, factor);
        }

        public void InitPosition(Vector3 position)
        {
            // Uses the current factor, so SetDirectionFactor should be called first.
            transform.position = position + new Vector3(PositionOffset * _directionFactor, 0f, 0f);     // No y offset, rabbids are already above the ground.
        }

        public void SetAlternatMaterial()
        {
            // Assigning Renderer.material replaces the costume's material on this renderer only.
            Costume.GetComponent<Renderer>().material = AlternateMaterial;
        }


        private void Awake()
        {
            // Self components
            _collider = GetComponent<Collider>();
            // Touch is off until EnableInputInteractions(true). That method only acts when the
            // state changes, so starting disabled lets the first call subscribe the handler.
            _collider.enabled = false;

            _pressGesture = GetComponent<PressGesture>();
            _pressGesture.enabled = false;

            _readyForAction = true;
            _isAlive = true;

            // Animator and state callbacks
            _animator = GetComponent<Animator>();
            if (_animator != null)
            {
                // Every state behaviour of this type in the controller reports animation ends to
                // RabbidAnimationEndedHandler.
                RabbidAnimatorStateBehaviour[] rabbidStateMachines = _animator.GetBehaviours<RabbidAnimatorStateBehaviour>();
                if (rabbidStateMachines != null)
                {
                    for (int i = 0; i < rabbidStateMachines.Length; i++)
                    {
                        rabbidStateMachines[i].RegisterAnimationEndedHandler(RabbidAnimationEndedHandler);
                    }
                }
            }
            else
            {
                Debug.LogError(name + " has no Animator component!", gameObject);
            }

            // Taken before Start adds the effect children and before any weapon is attached, so
            // this list holds only the character's own renderers.
            _rabbidRenderers = gameObject.GetComponentsInChildren<Renderer>();
        }

        private void Start()
        {
            // Spawn fx
            _moveSmokeFx = InstantiateFx(AssetLoadingUtilities.LoadFxPrefab("FX_Move_Smoke"), transform);
            // The teleport smoke goes under the parent so it stays put while the character moves
            // away. LaunchTeleportFx moves it to the character before each use. The move smoke and
            // guard effects are children, so they follow the character.
            _teleportSmokeFx = InstantiateFx(AssetLoadingUtilities.LoadFxPrefab("FX_Teleport_Smoke"), transform.parent);

            _guardFx = InstantiateFx(AssetLoadingUtilities.LoadFxPrefab("FX_Guard"), transform);
            _guardFx.transform.localRotation = Quaternion.identity;

            // Sets a sound switch on this object from the class name, so the sounds it plays later
            // can vary by class.
            SoundManager.Instance.SetSwitch("RabbidsType", RabbidClass.ToString(), gameObject);
        }

        /// <summary>
        /// The copy starts inactive. LaunchFx or ActivateGuardFx turns it on when needed.
        /// </summary>
        private GameObject InstantiateFx(GameObject prefab, Transform fxParent)
        {
            GameObject fx = Instantiate(prefab) as GameObject;
            fx.transform.SetParentAsOrigin(fxParent);
            fx.SetActive(false);

            return fx;
        }

        
        // ------------
        //  ANIMATIONS
        // ------------
        public void PlaySpecificIdleAnimation(int animationIndex)
        {
            // The index is stored now even when not ready. Once the character is ready again, the
            // next ChangeIdle trigger picks up the stored index.
            _animator.SetInteger(RabbidCharacter.IdleIndexKey, animationIndex);
            if (_readyForAction == true)    // If not, the special idle will be played when ready again
            {
                TriggerAnimationIfAlive(RabbidCharacter.ChangeIdleKey);
            }
        }

        public void PlayAttackAnimation(GraphicEvent graphicEvent, VisualDamageType damageType, bool attackHigh)
        {
            // For example, attackHigh true gives 0 whatever damageType is. With attackHigh false,
            // the numeric value of damageType is sent as is.
            int weaponType = (attackHigh == true) ? 0 : (int)damageType;     // Melee (Low) = 1, Magic (Low) = 2, Melee (High) = 0
            _animator.SetInteger(RabbidCharacter.WeaponTypeKey, weaponType);
            TriggerAnimationIfAlive(RabbidCharacter.AttackKey);

            // Completed by RabbidAnimationEndedHandler when the next animation reports its end.
            _pendingGraphicEvent = graphicEvent;
            _readyForAction = false;
        }

        public void PlayHitAnimation(bool block, bool back, bool high)
        {
            // Index 0 means the single variant. A back hit picks 1 to 3; a low hit that is not
            // blocked picks 1 to 5; blocked or high hits keep 0 unless they are back hits.
            // OnAttackStartAnimationEnd later reads HitIndex and HitBlock again.
            int hitIndex = 0;
            if (back == true)
            {
                hitIndex = Random.Range(1, RabbidCharacter.HitBackAnimCount + 1);
            }
            else if (block == false && high == false)   // The high anim has no variant
            {
                hitIndex = Random.Range(1, RabbidCharacter.HitLowAnimCount + 1);
            }

            _animator.SetBool(RabbidCharacter.HitBlockKey, block);
            _animator.SetBool(RabbidCharacter.HitBackKey, back);
            _animator.SetInteger(RabbidCharacter.HitIndexKey, hitIndex);
            TriggerAnimationIfAlive(RabbidCharacter.HitKey);
            _readyForAction = false;
        }

        public void PlayHitLoseAnimation(bool hitBack)
        {
            // Plays the lose sound even for a dead character. The animator state is set by
            // SetLoseAnimatorState, which fires its trigger without the alive check.
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsLoose, gameObject);
            _animator.SetBool(RabbidCharacter.HitBackKey, hitBack);
            SetLoseAnimatorState(false);
        }

        public void PlaySuicideAnimation()
        {
            // Suicide never uses the back variant, so HitBack is forced off before the lose setup.
            _animator.SetBool(RabbidCharacter.HitBackKey, false);
            SetLoseAnimatorState(true);
        }

        public void PlayCardPlayedAnimation(bool trap, GraphicEvent graphicEvent)
        {
            // The event is stored after the trigger, so it completes when the next animation ends.
            // The trap flag does not change what plays.
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsCardPlayedFX, gameObject);
            PlaySummoningAnimation(false);
            _pendingGraphicEvent = graphicEvent;
        }

        public void PlayHealAnimation()
        {
            // Heal shares the summoning trigger; the Heal flag picks the branch in the controller.
            PlaySummoningAnimation(true);
        }

        public void PlayEndGameHappinessAnimation()
        {
            // Calls SetTrigger directly so a dead character still gets its Lose trigger, which
            // TriggerAnimationIfAlive would drop.
            if (_isAlive == true)
            {
                _animator.SetTrigger(RabbidCharacter.WinKey);
            }
            else
            {
                _animator.SetTrigger(RabbidCharacter.LoseKey);
            }
        }

        public void PlayWinAnimation(GraphicEvent graphicEvent)
        {
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsWin, gameObject);
            // Resets the status so the win animation is not mixed with a status idle.
            _animator.SetInteger(RabbidCharacter.StatusIndexKey, (int)CharacterStatus.None);
            TriggerAnimationIfAlive(RabbidCharacter.WinKey);

            _pendingGraphicEvent = graphicEvent;
        }

        public void PlayStatusAnimation(CharacterStatus status)
        {
            // Same deferral as PlaySpecificIdleAnimation: the status is stored now and shown on
            // the next ChangeIdle trigger.
            _animator.SetInteger(RabbidCharacter.StatusIndexKey, (int)status);
            if (_readyForAction == true)    // If not, the special idle will be played when ready again
            {
                TriggerAnimationIfAlive(RabbidCharacter.ChangeIdleKey);
            }
        }

        public void SetInGuardAnimation(bool on)
        {
            // Uses the same deferral as PlayStatusAnimation.
            _animator.SetBool(RabbidCharacter.InGuardKey, on);
            if (_readyForAction == true)    // If not, the special idle will be played when ready again
            {
                TriggerAnimationIfAlive(RabbidCharacter.ChangeIdleKey);
            }
        }

        public void PlayWaitingAnimation(bool loop)
        {
            // -1 means loop and 1 means play once. The trigger is set directly, so it also fires
            // for a dead character.
            _animator.SetInteger(RabbidCharacter.WaitingKey, (loop == true)? -1 : 1);
            _animator.SetTrigger(RabbidCharacter.SummoningKey);
        }

        public void StopWaitingAnimation()
        {
            // ResetTrigger drops a Summoning trigger the Animator has not used yet, so it cannot
            // start the waiting animation after it was stopped.
            _animator.ResetTrigger(RabbidCharacter.SummoningKey);
            _animator.SetInteger(RabbidCharacter.WaitingKey, 0);
            _animator.SetTrigger(RabbidCharacter.ChangeIdleKey);
        }

        public void SetInXp()
        {
            // XP and Reward are set as opposites, and the idle index goes back to the default.
            _animator.SetBool(RabbidCharacter.XpKey, true);
            _animator.SetBool(RabbidCharacter.RewardKey, false);
            _animator.SetInteger(RabbidCharacter.IdleIndexKey, 0);
        }

        public void SetInReward()
        {
            _animator.SetBool(RabbidCharacter.XpKey, false);
            _animator.SetBool(RabbidCharacter.RewardKey, true);
            _animator.SetInteger(RabbidCharacter.IdleIndexKey, 0);
        }

        
        // --------------------------
        //   LOSE ANIMATION CONFIG
        // --------------------------
        private void SetLoseAnimatorState(bool suicide)
        {
            // Clears status, idle index, hit index and guard so the lose animation starts from
            // neutral parameters. The Hit trigger is fired directly, not through
            // TriggerAnimationIfAlive, so it still plays after MarkAsDead.
            _animator.SetInteger(RabbidCharacter.StatusIndexKey, (int)CharacterStatus.None);
            _animator.SetInteger(RabbidCharacter.IdleIndexKey, 0);
            _animator.SetInteger(RabbidCharacter.HitIndexKey, 0);
            _animator.SetBool(RabbidCharacter.InGuardKey, false);
            _animator.SetBool(RabbidCharacter.SuicideKey, suicide);
            _animator.SetBool(RabbidCharacter.GroundedKey, true);
            _animator.SetTrigger(RabbidCharacter.HitKey);
            _readyForAction = false;
        }



        // -----------------------
        // SUMMONING/HEAL ANIM.
        // ----------------------
        private void PlaySummoningAnimation(bool heal)
        {
            // Waiting is reset to 0 so an earlier PlayWaitingAnimation loop does not take the
            // summoning branch.
            _animator.SetBool(RabbidCharacter.HealKey, heal);
            _animator.SetInteger(RabbidCharacter.WaitingKey, 0);
            TriggerAnimationIfAlive(RabbidCharacter.SummoningKey);
        }


        // ------------
        //   CALLBACKS
        // ------------
        private void TriggerAnimationIfAlive(string triggerName)
        {
            // Only playing anim if rabbid is in the action queue, because the kill anim will be later triggered with 
            // a special function. The dead Hit anim will go straight to kill state, with no other needed anims.
            if (_isAlive == true)
            {
                _animator.SetTrigger(triggerName);
            }
        }

        /// <summary>
        /// Sets the character ready when an idle animation begins.
        /// </summary>
        private void RabbidAnimationBeganHandler(RabbidAnimation rabbidAnimation)
        {
            switch(rabbidAnimation)
            {
                case RabbidAnimation.Idle:
                    _readyForAction = true;
                    break;
            }
        }

        private void RabbidAnimationEndedHandler(RabbidAnimation rabbidAnimation)
        {
            // Called by the state behaviours registered in Awake. AttackStart only plays a sound.
            // AttackEnd, Hit and Lose make the character ready again, and an idle ending clears
            // readiness.
            switch (rabbidAnimation)
            {
                case RabbidAnimation.AttackStart:
                    OnAttackStartAnimationEnd();
                    break;
                case RabbidAnimation.AttackEnd:
                    _readyForAction = true;
                    break;
                case RabbidAnimation.Hit:
                    _readyForAction = true;
                    break;
                case RabbidAnimation.Lose:
                    _readyForAction = true;
                    break;
                case RabbidAnimation.Idle:
                    _readyForAction = false;
                    break;
            }

            // Any animation end completes the pending event, whichever animation it was, and the
            // event is then cleared so it completes only once.
            if (_pendingGraphicEvent != null)
            {
                _pendingGraphicEvent.OnEventDone();
            }

            _pendingGraphicEvent = null;
        }

        private void OnAttackStartAnimationEnd()
        {
            // Uses the HitIndex and HitBlock values last written by PlayHitAnimation or
            // SetLoseAnimatorState. HitIndex 0 with no block picks the high sound.
            bool isHighAttack = (_animator.GetInteger(RabbidCharacter.HitIndexKey) == 0) && (!_animator.GetBool(RabbidCharacter.HitBlockKey));
            bool isBlockedAttack = false;
            GameSound gSound = (isHighAttack)
                                ? ((isBlockedAttack) ? GameSound.GameSessionRabbidsAttackHighCloseStart : GameSound.GameSessionRabbidsAttackHighCloseStart)
                                : ((isBlockedAttack) ? GameSound.GameSessionRabbidsAttackLowCloseStart : GameSound.GameSessionRabbidsAttackLowCloseStart);

            SoundManager.Instance.PlaySound(gSound, gameObject);
        }


        
        // -------------
        //   FXs
        // -------------
        private IEnumerator CoWaitForParticlesEnd(GameObject fx, UnityAction<GraphicEvent> callbackFunction, GraphicEvent callbackParameter)
        {
            // Waits one frame at a time while the first ParticleSystem under the effect plays,
            // then hides the effect so it can be reused and calls the callback. With no particle
            // system the coroutine never yields, so the effect is hidden and the callback runs
            // straight away.
            fx.SetActive(true);

            ParticleSystem particleSys = fx.GetComponentInChildren<ParticleSystem>();
            if (particleSys != null)
            {
                particleSys.Play();
                while (particleSys.isPlaying == true)
                {
                    yield return null;
                }
            }

            fx.SetActive(false);

            if (callbackFunction != null)
            {
                callbackFunction(callbackParameter);
            }
        }

        // --------
        //  INPUT
        // --------
        public void EnableInputInteractions(bool on)
        {
            // Acts only when the requested state differs from the collider's state. This keeps the
            // Pressed handler from being added twice or removed when it was never added.
            if (_collider.enabled != on)
            {
                _collider.enabled = on;
                _pressGesture.enabled = on;
                if (on == true)
                {
                    _pressGesture.Pressed += RabbidTouchedHandler;
                }
                else
                {
                    _pressGesture.Pressed -= RabbidTouchedHandler;
                }
            }
        }

        public void MarkAsDead()
        {
            // Clearing a queued ChangeIdle trigger stops a dead character from going back to an
            // idle state already requested.
            _isAlive = false;
            _animator.ResetTrigger(RabbidCharacter.ChangeIdleKey);
        }


        
        // ---------------
        //   RABBID MOVE
        // ---------------
        public void LaunchMoveFx()
        {
            // No callback is given, so nothing waits on the move smoke.
            LaunchFx(_moveSmokeFx, null, null);
        }

        public void LaunchTeleportFx(GraphicEvent graphicEvent)
        {
            // The teleport smoke lives under the parent, so it must be moved here before each
            // launch.
            _teleportSmokeFx.transform.position = transform.position;
            LaunchFx(_teleportSmokeFx, OnRabbidTeleportFXEnded, graphicEvent);
        }

        private void LaunchFx(GameObject fxObject, UnityAction<GraphicEvent> callbackFunction, GraphicEvent callbackParameter)
        {
            // Launch current animation 
            fxObject.SetActive(true);
            // The coroutine runs on this behaviour, so Unity stops it if this GameObject is
            // deactivated or destroyed.
            StartCoroutine(CoWaitForParticlesEnd(fxObject, callbackFunction, callbackParameter));
        }

        private void OnRabbidTeleportFXEnded(GraphicEvent graphicEvent)
        {
            // Completes the teleport event after the smoke particles stop.
            graphicEvent.OnEventDone();
        }

        public void Move(GraphicEvent graphicEvent, Vector3 position)
        {
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsMove, gameObject);

            // Move to position parent's position
            Hashtable ht = new Hashtable()
            {
                {"position", position + new Vector3(PositionOffset * _directionFactor, 0f, 0f) },
                {"time", 0.5f},
                {"easetype", iTween.EaseType.easeOutBack},
                {"oncomplete", "OnRabbidMoveAnimationEnd"},
                {"oncompleteparams", graphicEvent }
            };

            // iTween calls the oncomplete method by name on the tweened object, so renaming
            // OnRabbidMoveAnimationEnd breaks completion. The event finishes about 0.5 seconds
            // after the move starts, with easeOutBack overshooting slightly before settling.
            iTween.MoveTo(gameObject, ht);
        }

        public void Teleport(Vector3 position)
        {
            // Moves the character instantly with the same offset as Move; no event is completed.
            transform.position = position + new Vector3(PositionOffset * _directionFactor, 0f, 0f);     // No offset in y, rabbids are above the ground
        }



        // -------------
        //   ROTATE
        // -------------
        public void Rotate(GraphicEvent graphicEvent)
        {
            // The factor is flipped first so LaunchRotationOffset uses the new sign. With an
            // offset of 20 and the factor going from 1 to -1, the character slides 40 units along
            // x, from the anchor plus 20 to the anchor minus 20.
            SetDirectionFactor(_directionFactor * -1);

            // Position change
            LaunchRotationOffset();

            // Rotate the Rabbid itself with iTween
            Hashtable ht = new Hashtable()
            {
                {"amount", Vector3.up * 0.5f},
                {"time", 0.8f},
                {"oncomplete", "OnRabbidAnimationEnd"},
                {"oncompleteparams", graphicEvent },
                {"oncompletetarget", gameObject }
            };

            // iTween RotateBy amounts are in full turns, so 0.5 on Y is a half turn.
            // OnRabbidAnimationEnd completes the event after 0.8 seconds, which matches the slide.
            iTween.RotateBy(gameObject, ht);
        }

        private void LaunchRotationOffset()
        {
            Hashtable ht = new Hashtable()
            {
                {"position", transform.position + new Vector3(PositionOffset * _directionFactor * 2f, 0f, 0f)},
                {"time", 0.8f}
            };

            // Same duration as the rotation in Rotate, so the slide and the turn finish together.
            iTween.MoveTo(gameObject, ht);
        }

        
        // -------------
        //   FACE CAM
        // -------------
        public void FaceCamera()
        {
            // Turns a quarter turn in the direction of the new factor and completes no event.
            // Calling it twice flips the factor back and reverses the turn, for example -0.25 and
            // then +0.25 turns.
            SetDirectionFactor(_directionFactor * -1);

            // Rotate the Rabbid itself with iTween
            Hashtable ht = new Hashtable()
            {
                {"amount", Vector3.up * 0.25f * (float)_directionFactor},
                {"time", 0.8f}
            };

            iTween.RotateBy(gameObject, ht);
        }

        
        // ------------------------
        // ITWEEN CALLBACKS
        // ------------------------
        private void OnRabbidAnimationEnd(GraphicEvent graphicEvent)
        {
            // Called by iTween by name when the Rotate tween completes.
            graphicEvent.OnEventDone();
        }

        private void OnRabbidMoveAnimationEnd(GraphicEvent graphicEvent)
        {
            // Tells AnimationEventsHandler about the finished move before the event completes, so
            // listeners act before the sequence continues.
            AnimationEventsHandler.OnRabbidMoveAnimationEnded(graphicEvent);
            graphicEvent.OnEventDone();
        }

        public void ActivateGuardFx(bool on)
        {
            // Toggles the whole guard object. ActivateRenderers only toggles its first child, so
            // the two settings combine.
            _guardFx.SetActive(on);
        }

        public CharacterStatus GetCurrentStatus()
        {
            // Returns None when no status effect has been created.
            CharacterStatus status = CharacterStatus.None;
            if (_statusFx != null)
            {
                status = _statusFx.Status;
            }

            return status;
        }

        public void StopStatusFxs()
        {
            if (_statusFx != null)
            {
                // Unsubscribes before destroying so the effect's gestures stop forwarding to this
                // character.
                _statusFx.LongPress.LongPressed -= StatusLongPressed;
                _statusFx.Release.Released -= StatusReleased;
                Destroy(_statusFx.gameObject);
            }
        }

        public void PlayStatusFx(CharacterStatus status)
        {
            // Confused is placed on HeadHelper. Every other status, including ones with no sound
            // here, is placed on the character root.
            Transform fxParent = transform;     // Poisoned and Moonsick fx are children of the rabbid
            switch (status)
            {
                case CharacterStatus.Confused:
                    fxParent = HeadHelper;          // Make the confuse fx a child of this transform, so it moves w/ the Rabbid
                    SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsStateStun, gameObject);
                    break;

                case CharacterStatus.Poisoned:
                    SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsGetPoisoned, gameObject);
                    break;

                case CharacterStatus.Moonsicked:
                    SoundManager.Instance.PlaySound(GameSound.GamesessionRabbidsMoonsick, gameObject);
                    break;
            }

            FX_Status statusFxPrefab = AssetLoadingUtilities.LoadStatusFxPrefab(status);
            if (statusFxPrefab != null)
            {
                _statusFx = Instantiate(statusFxPrefab);
                _statusFx.Play();
                
                _statusFx.transform.SetParent(fxParent);
                _statusFx.transform.localPosition = Vector3.zero;
                // Rotation is reset only under HeadHelper. On the root, the copy keeps its own
                // rotation relative to the root.
                if (fxParent != transform)
                {
                    _statusFx.transform.localRotation = Quaternion.identity;
                }
                
                // Register to the long press and release of the status fx
                _statusFx.LongPress.LongPressed += StatusLongPressed;
                _statusFx.Release.Released += StatusReleased;
            }
        }

        public void StopAllStatusFx()
        {
            // Hides the guard and removes the status effect. Other effects, such as the smoke, are
            // not touched.
            ActivateGuardFx(false);
            StopStatusFxs();
        }

        private void StatusLongPressed(object sender, System.EventArgs args)
        {
            InputEventsHandler.OnCharacterStatusLongPressed(this);
        }

        private void StatusReleased(object sender, System.EventArgs args)
        {
            InputEventsHandler.OnCharacterStatusReleased(this);
        }

        /// <summary>
        /// The event always completes: after the effect finishes, or at once when no prefab loads,
        /// so a missing asset does not hold up the caller.
        /// </summary>
        public void PlayGainStatFx(ERabbidStatFx rabbidStat, GraphicEvent graphicEvent)
        {
            GameObject fxPrefab = AssetLoadingUtilities.LoadStatFxPrefab(rabbidStat);
            if (fxPrefab != null)
            {
                GameObject fxObject = Instantiate(fxPrefab) as GameObject;
                
                fxObject.transform.SetParentAsOrigin(transform);
                StartCoroutine(CoPlayFx(fxObject, graphicEvent));
            }
            else
            {
                graphicEvent.OnEventDone();
            }
        }

        private IEnumerator CoPlayFx(GameObject fxObject, GraphicEvent graphicEvent)
        {
            ParticleSystem particleSys = fxObject.GetComponentInChildren<ParticleSystem>();
            if (particleSys != null)
            {
                // After starting a system that was not playing, this waits one frame before
                // testing isPlaying.
                if (particleSys.isPlaying == false)
                {
                    particleSys.Play();
                    yield return null;
                }

                while (particleSys.isPlaying == true)
                {
                    yield return null;
                }
            }
            // Unlike CoWaitForParticlesEnd, this effect is made for one use and is destroyed, not
            // hidden.
            Destroy(fxObject);

            graphicEvent.OnEventDone();
        }

        private void RabbidTouchedHandler(object sender, System.EventArgs e)
        {
            // Touches on the character go to InputEventsHandler, which decides what the press
            // means.
            InputEventsHandler.OnCharacterPressed(this);
        }

    }
}
