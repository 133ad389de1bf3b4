/*
 * Plays visual effects at positions and reports the end of each one to a GraphicEvent through
 * OnEventDone, so a caller waiting on that event can continue. Particle effects reuse the objects
 * assigned to the public fields, moving and replaying them. Trails and shine effects are
 * instantiated from prefabs and destroyed once they finish. Trails can also be built without
 * playing, with their first and last points placed, and then played forward or in reverse.
 */
using System;
using System.Collections;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono.FX;
using Assets.Scripts.Mono.Session;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono
{
    public class FxManager : MonoBehaviour {
        public GameObject WeaponSummoning;
        public GameObject StanceSummoning;
        public GameObject ItemSummoning;
        public GameObject SpecialSummoning;
        public GameObject Equip;
        public GameObject Crush;
        public GameObject FuryCycle;
        
        /// <summary>
        /// Weapon, Item and Stance cards each get their own summoning effect; any other card type
        /// falls back to SpecialSummoning.
        /// </summary>
        public void LaunchSpawnFxAt(CardType cardType, Vector3 position, GraphicEvent graphicEvent) {
            GameObject fxObject;
            switch (cardType) {
                case CardType.Weapon:
                    fxObject = WeaponSummoning;
                    break;
                case CardType.Item:
                    fxObject = ItemSummoning;
                    break;
                case CardType.Stance:
                    fxObject = StanceSummoning;
                    break;
                default:
                    fxObject = SpecialSummoning;
                    break;
            }
            LaunchFxAt(fxObject, Color.white, position, graphicEvent);
        }

        public void LaunchEquipFx(Vector3 position) {
            LaunchFxAt(Equip, Color.white, position, null);
        }

        public void LaunchCrushFx(Vector3 position)
        {
            LaunchFxAt(Crush, Color.white, position, null);
        }
        public void LaunchCrushFx(Vector3 position, GraphicEvent graphicEvent)
        {
            LaunchFxAt(Crush, Color.white, position, graphicEvent);
        }

        public void LaunchFyuryCycleFx(Vector3 position, GraphicEvent graphicEvent)
        {
            LaunchFxAt(FuryCycle, Color.white, position, graphicEvent);
        }

        /// <summary>
        /// Every caller passes white, so each effect starts with a white start colour. With no
        /// effect object assigned nothing plays, but a given event is still completed at once so
        /// its waiter is released.
        /// </summary>
        private void LaunchFxAt(GameObject fxObject, Color color, Vector3 position, GraphicEvent graphicEvent) {
            if (fxObject != null) {
                fxObject.transform.position = position;
                var particleEmitter = fxObject.GetComponent<ParticleSystem>();
                if (particleEmitter == null) {
                    particleEmitter = fxObject.GetComponentInChildren<ParticleSystem>();
                }
                particleEmitter.startColor = color;
                particleEmitter.Play();

                if (graphicEvent != null) {
                    StartCoroutine(OnEmittingEnded(particleEmitter, graphicEvent));
                }
            }
            else if (graphicEvent != null)
            {
                graphicEvent.OnEventDone();
            }
        }

        /// <summary>
        /// Polls once per frame and completes the event on the first frame the emitter no longer
        /// reports playing.
        /// </summary>
        private IEnumerator OnEmittingEnded(ParticleSystem emitter, GraphicEvent graphicEvent) {
            while (emitter.isPlaying) {
                yield return null;
            }
            graphicEvent.OnEventDone();
        }
		
		/// <summary>
		/// The event is completed before the exception, so a null prefab still releases the caller
		/// waiting on it.
		/// </summary>
		public void StartTrailAnimation(Trail trailToInstantiate, Transform parent, GraphicEvent graphicEvent) {
			if(trailToInstantiate == null) {
				graphicEvent.OnEventDone ();
				throw new ArgumentNullException ("trailToInstantiate");
			}
			Trail trail = InstantiateTrail (trailToInstantiate, parent);
			PlayTrail(trail, graphicEvent);
		}

	    /// <summary>
	    /// Builds a trail without playing it and moves only its first point. A null prefab logs an
	    /// error and returns null.
	    /// </summary>
	    public Trail GenerateTrail(Trail trailToInstantiate, Transform parent, Vector3 startPosition)
	    {
	        if (trailToInstantiate == null)
	        {
	            Debug.LogError("Cannot generate a Trail from a null prefab");
	            return null;
	        }
	        Trail newTrail = InstantiateTrail(trailToInstantiate, parent);
	        SetTrailPointPosition(newTrail, 0, startPosition);
	        return newTrail;
	    }

        public Trail GenerateTrail(Trail trailToInstantiate, Transform parent, Vector3 startPosition, Vector3 endPosition)
        {
            var trail = GenerateTrail(trailToInstantiate, parent, startPosition);
            if (trail != null)
            {
                // The last point index is pointCount-1, so with four points the end position goes
                // to point 3.
                SetTrailPointPosition(trail, trail.Bc.pointCount-1, endPosition);
            }
            return trail;
        }

        private static Trail InstantiateTrail(Trail trailToInstantiate, Transform parent)
        {
            Trail newTrail = Instantiate(trailToInstantiate);
            newTrail.transform.SetParent(parent);
            newTrail.transform.localPosition = Vector3.zero;
            return newTrail;
        }

        private static void SetTrailPointPosition(Trail trail, int idx, Vector3 pos)
	    {
	        // An index outside 0 to pointCount-1 only logs an error and leaves the trail
	        // unchanged.
	        if (idx < 0 || idx >= trail.Bc.pointCount)
	        {
	            Debug.LogErrorFormat("Attempt so set point {0} of trail {1}, but it has only {2} points!", idx.ToString(), trail.name, trail.Bc.pointCount.ToString());
                return;
            }
	        var point = trail.Bc[idx];
	        // Only x and y are replaced: setting (5, 2, 9) on a point at z 1 gives (5, 2, 1).
	        point.position = new Vector3(pos.x, pos.y, point.position.z);
	        trail.Bc.SetDirty();
	    }

        public void PlayTrail(Trail trail, GraphicEvent graphicEvent) {
            // The first callback completes the graphic event and the second destroys the trail's
            // GameObject, so the caller is released by the head callback, not the tail one.
            trail.Play(() => TrailHeadArrivedHandler(graphicEvent), () => TrailTailArrivedHandler(trail.gameObject));
        }

        public void ReversePlayTrail(Trail trail, float duration, GraphicEvent graphicEvent)
        {
            trail.Duration = duration;
            trail.ReversePlay(() => TrailHeadArrivedHandler(graphicEvent), () => TrailTailArrivedHandler(trail.gameObject));
        }

        private void TrailHeadArrivedHandler(GraphicEvent graphicEvent) {
            graphicEvent.OnEventDone();
        }

        private void TrailTailArrivedHandler(GameObject trail) {
            Destroy(trail);
        }

        public void PlayShineFx(FX_FadeColorScale prefab, Transform parent, GraphicEvent graphicEvent) {
			if(prefab == null){
				if(graphicEvent != null){
					graphicEvent.OnEventDone ();
				}
				throw new ArgumentNullException ("prefab");
			}
            // The copy is parented and placed at local z -6. Only OnShineFxEnded destroys it, and
            // that runs only when a graphic event is given.
            FX_FadeColorScale shineFx = Instantiate(prefab);
            shineFx.transform.SetParent(parent);
            shineFx.transform.transform.localPosition = new Vector3(0f, 0f, -6f);
            shineFx.Play();

			if(graphicEvent != null){
				StartCoroutine (OnShineFxEnded (shineFx, graphicEvent));
			}
        }

		private IEnumerator OnShineFxEnded(FX_FadeColorScale fxScript, GraphicEvent graphicEvent) {
            // An effect that is already inactive or disabled is not waited for: it is destroyed
            // and the event is completed at once. Otherwise the wait lasts for as long as the
            // component stays enabled.
            if (fxScript.isActiveAndEnabled)
            {
                while (fxScript.enabled)
                {
                    yield return null;
                }
            }
            else
            {
                Debug.Log("(harmless log) Attempt to launch an unactive fx: " + fxScript.name);
            }

            Destroy(fxScript.gameObject);
			graphicEvent.OnEventDone ();
		}
	}
}
