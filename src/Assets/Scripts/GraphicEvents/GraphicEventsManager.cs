/*
 * Runs queued animation events one at a time in FIFO order. Each TreatGraphicEvents call looks
 * only at the head event: it starts an unstarted one by invoking its callback, ticks the timer of
 * a running one, or removes a finished one and moves on to the next. An event ends when its
 * callback calls OnEventDone or when its positive timeout elapses; plain delays are events with no
 * callback and a timeout equal to their duration. Handlers fire when the queue goes from empty to
 * non-empty and when it drains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.GraphicEvents
{
  public class GraphicEvent
  {
    private const float TimeOutWarning = 5;
    private float _timer;


    public GraphicEvent()
    {
      _timer = 0;
      // -1 means no timeout, so the event ends only through OnEventDone.
      TimeOut = -1;
      Warning = false;
      Paused = false;
    }

    public Action<GraphicEvent> AnimFunction { get; set; }
    public GameplayEventArgs Args { get; set; }
    public bool IsTreated { get; set; }
    public bool IsProcessing { get; set; }
    private bool Paused { get; set; }
    private bool Warning { get; set; }
    public float TimeOut { get; set; }

    public void OnEventDone()
    {
      // A completion signalled while paused is ignored, so it has to be signalled again after
      // UnPause.
      if (Paused)
      {
        return;
      }

      IsTreated = true;
      IsProcessing = false;
    }

    public void Pause()
    {
      Paused = true;
    }

    public void UnPause()
    {
      Paused = false;
    }

    public void CheckTimeout()
    {
      if (Paused)
      {
        return;
      }
      // Time.deltaTime is added once per call, so elapsed time counts only calls made while the
      // event is processing and unpaused.
      _timer += Time.deltaTime;
      if(TimeOut > 0 && _timer >= TimeOut)
      {
        OnEventDone();
      }
      if (_timer >= TimeOutWarning && !Warning)
      {
        LogTimeoutWarning();
      }
    }

    private void LogTimeoutWarning()
    {
      Warning = true;
      Debug.LogWarningFormat("The graphic event {0} takes too long to terminate", AnimFunction.Method.Name);
    }
  }

  public class GraphicEventManager
  {
    private readonly List<GraphicEvent> _eventsList;

    public GraphicEventManager()
    {
      _eventsList = new List<GraphicEvent>();
    }

    public Action FirstEventAddedEvent { get; set; }
    public Action LastEventTreatedEvent { get; set; }

    public GraphicEvent CurrentlyProcessinGraphicEvent { get; private set; }

    public GraphicEvent LastGraphicEventInList
    {
      get
      {
        // Last() throws when the queue is empty.
        return _eventsList.Last();
      }
    }

    public void TreatGraphicEvents()
    {
      if (!WaitingForGraphicEvents)
      {
        return;
      }

      GraphicEvent ge = _eventsList[0];

      if (ge.IsTreated)
      {
        CurrentlyProcessinGraphicEvent = null;
        _eventsList.RemoveAt(0);
        if (_eventsList.Count == 0 && LastEventTreatedEvent != null)
        {
          LastEventTreatedEvent();
        }
        else
        {
          // Recursing lets the next event start within this same call instead of one call later.
          TreatGraphicEvents();
        }
      }
      else if (!ge.IsProcessing)
      {
        ge.IsProcessing = true;
        CurrentlyProcessinGraphicEvent = ge;
        if (ge.AnimFunction != null)
        {
          ge.AnimFunction(ge);
        }
      }
      else
      {
        ge.CheckTimeout();
      }
    }

    public void QueueGraphicDelay(float duration)
    {
      QueueGraphicEvent(null, null, duration);
    }

    public void QueueGraphicEvent(Action<GraphicEvent> animFunction, GameplayEventArgs e)
    {
      QueueGraphicEvent(animFunction, e, -1);
    }

    public void QueueGraphicEvent(Action<GraphicEvent> animFunction, GameplayEventArgs e, float timeOut)
    {
      // Fires before the event is added, so the handler still sees an empty queue.
      if (_eventsList.Count == 0 && FirstEventAddedEvent != null)
      {
        FirstEventAddedEvent();
      }
      _eventsList.Add(new GraphicEvent
      {
        AnimFunction = animFunction,
        Args = e,
        TimeOut = timeOut
      });
    }

    public bool WaitingForGraphicEvents
    {
      get
      {
        return _eventsList.Count > 0;
      }
    }
  }
}
