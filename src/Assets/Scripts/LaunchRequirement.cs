/*
 * Abstract base for launch conditions: subclasses check a game session, exchange data with a
 * holder, and keep an owner set by RegisterOwnerPlayer.
 */
using Assets.Scripts.DataHolders;
using System;
using UnityEngine;
using FullSerializer;

namespace Assets.Scripts
{
  [Serializable]
  public abstract class LaunchRequirement : ICloneable
  {
    /// <summary>
    /// Both attributes let FullSerializer and Unity serialize this protected field.
    /// </summary>
    [fsProperty]
    [SerializeField]
    protected ActorType _ownerPlayer;

    public abstract bool IsValid(GameSession gameSession);

    public abstract void ResolveInfos(LaunchRequirementHolder infos);

    protected abstract LaunchRequirementHolder GetInfos();

    protected LaunchRequirement()
    {
    }

    public void RegisterOwnerPlayer(ActorType owner)
    {
      _ownerPlayer = owner;
    }

    #region ICloneable implementation

    public object Clone()
    {
      // Shallow copy: any reference fields in subclasses stay shared with the original.
      return this.MemberwiseClone();
    }

    #endregion
  }
}
