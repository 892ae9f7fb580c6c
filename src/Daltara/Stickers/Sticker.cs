/*
 * Asset holding a sticker's animation frames and playback settings, which can be copied from
 * another sticker.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Daltara.Stickers
{
    public class Sticker : ScriptableObject
    {
        public string Name;
        public int Repetitions;
        public int Index;
        public bool Sequence;
        public int Fps = 15;

        public List<Texture2D> Frames;

        /// <summary>
        /// Copies every setting but takes Index from i; Frames ends up as the same list, not a
        /// copy, and both the object name and Name are set.
        /// </summary>
        public void CopyFrom(Sticker sticker, int i)
        {
            name = sticker.Name;
            Name = sticker.Name;
            Fps = sticker.Fps;
            Repetitions = sticker.Repetitions;
            Index = i;
            Sequence = sticker.Sequence;
            Frames = sticker.Frames;
        }
    }
}
