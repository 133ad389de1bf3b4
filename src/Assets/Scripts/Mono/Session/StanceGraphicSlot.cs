/*
 * A graphic slot whose Type always reports SlotType.Stance.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Mono.Session
{
    public class StanceGraphicSlot : GraphicSlot
    {
        public override SlotType Type
        {
            get { return SlotType.Stance; }
        }
    }
}
