/*
 * Shared helpers: a generic Clone interface, an elapsed-event callback signature and indexes into
 * an inline sprite sheet.
 */
using UnityEngine;
using System;

namespace Assets.Scripts
{
    public interface ICloneable<T>
    {
        T Clone();
    }

    public delegate void ElapsedEventHandler(object sender, ElapsedEventArgs e);

    public enum InlineSpriteSheetIndexes
    {
        Card,
        /// <summary>
        /// Coin is set to 8, so MonnSlime and CardPack follow as 9 and 10, while Card stays 0.
        /// </summary>
        Coin = 8,
        MonnSlime,
        CardPack,
    }
}
