/*
 * Holds a shared static registry of timers and drives them from Unity's Update, so every spawned
 * timer is checked on each Update on the main thread. Spawn registers a new, stopped timer,
 * Release stops and unregisters it, and Clear empties the registry when the component is
 * destroyed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace Assets.Scripts
{
    public class TimerFactory : MonoBehaviour
    {
        static private List<Timer> _timers = new List<Timer>();
        void Start() { DontDestroyOnLoad(gameObject); }
        void OnDestroy() { Clear(); }
        
        void Update()
        {
            lock (_timers)
            {
                // Checks a snapshot copy so Elapsed handlers can Spawn or Release timers without
                // changing the list being enumerated.
                List<Timer> list = new List<Timer>();
                foreach (var timer in _timers) list.Add(timer);
                foreach (var t in list) t.Check();
            }
        }

        static public void Clear()
        {
            lock (_timers)
            {
                foreach (var timer in _timers)
                {
                    timer.Stop();
                    timer.Dispose();
                }
                lock (_timers) _timers.Clear();
            }
        }

        static public Timer Spawn(Double interval)
        {
            Timer t = new Timer(interval);
            lock (_timers) _timers.Add(t);
            return t;
        }

        static public void Release(ref Timer t)
        {
            if (t != null)
            {
                t.Stop();
                t.Dispose();
                lock (_timers) _timers.Remove(t);
            }
            t = null;
        }
    }
}
