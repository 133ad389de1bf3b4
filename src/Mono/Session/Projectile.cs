/*
 * Moves an effect object in a straight line to a target at a fixed speed using iTween, starting
 * the effect at launch. On arrival it stops particle looping and tells the graphic event it is
 * done.
 */
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Mono;
using UnityEngine;
using Assets.Scripts.Mono.Session;

namespace Assets.Scripts.Mono.Session
{

    public class Projectile : AutonomousFx
    {
        [SerializeField]
        private float _projectileSpeed;
        
        public void Launch(Vector3 targetPos, GraphicEvent graphicEvent)
        {
            // Duration comes from distance divided by speed, so a target 10 units away at speed 5
            // takes 2 seconds.
            float moveTime = Vector3.Magnitude(targetPos - transform.position) / _projectileSpeed;
            
            var moveHash = new System.Collections.Hashtable();

            moveHash.Add("position", targetPos);
            moveHash.Add("time", moveTime);
            moveHash.Add("easetype", iTween.EaseType.linear);
            // iTween calls this handler by name on the oncompletetarget object with graphicEvent
            // as its argument, so renaming the method breaks the callback.
            moveHash.Add("oncomplete", "MoveCompletedHandler");
            moveHash.Add("oncompleteparams", graphicEvent);
            moveHash.Add("oncompletetarget", this.gameObject);
                
            iTween.MoveTo(this.gameObject,moveHash);
            PlayFx();
        }

        /// <summary>
        /// Reached only through the iTween completion callback set up in Launch.
        /// </summary>
        private void MoveCompletedHandler(GraphicEvent graphicEvent)
        {
            StopParticleLooping();
            graphicEvent.OnEventDone();
        }
    }
}
