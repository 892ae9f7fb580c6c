/*
 * Plays per-animation sprite sequences on one SpriteRenderer by swapping its sprite at a fixed
 * frame rate from a coroutine. Starting a new sequence stops every coroutine on this component, so
 * only one sequence runs at a time, and Animating reports whether one is in progress. SetFrame
 * shows a single frame without starting playback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Elnetec
{
    public class TrashBinSpriteAnimation : MonoBehaviour
    {
        public bool Animating;
        
        public static string Folder = "Assets/Textures/Trashbins/";
        
        [Serializable]
        public struct SpritesPerAnimation
        {
            public TrashBinAnimation Animation;
            public Sprite[] Sprites;
        }
        public string Prefix = "glass";
        public string Part = string.Empty;
        
        public System.Collections.Generic.List<SpritesPerAnimation> SpritesPerAnimations = new System.Collections.Generic.List<SpritesPerAnimation>();

        private SpriteRenderer spriteRenderer;

        private Sprite originalSprite;

        /// <summary>
        /// Editor menu action that shows the first Happy frame as the default sprite.
        /// </summary>
        [ContextMenu("Set Default To Happy")]
        public void SetDefaultToHappy()
        {
            foreach(var entry in SpritesPerAnimations)
            {
                if (entry.Animation == TrashBinAnimation.Happy)
                {
                    GetComponent<SpriteRenderer>().sprite = entry.Sprites[0];
                    break;
                }
            }
        }
        
        /// <summary>
        /// The sprite present at Start is kept so ResetOriginalSprite can restore it later.
        /// </summary>
        void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            originalSprite = spriteRenderer.sprite;
        }


        /// <summary>
        /// Each frame is held for 1/fps seconds, so 12 frames at 30 fps take about 0.4 seconds.
        /// With reverse set, the index maps to count - index - 1; with 5 frames, the first shown is
        /// frame 4.
        /// </summary>
        public IEnumerator PlayAnimationCoroutine(Sprite[] sprites, bool reverse = false, float fps = 30f, Action completion = null)
        {
            Animating = true;
            
            // An animation with no frames ends at once, clearing Animating and calling completion.
            if (sprites.Length == 0)
            {
                Animating = false;
                if (completion != null)
                {
                    completion();
                }
                yield break;
            }
            
            var index = 0;

            // A single WaitForSeconds is reused for every frame.
            var wait = new WaitForSeconds(1f/fps);
            
            var count = sprites.Length;
            while (index < sprites.Length)
            {
                spriteRenderer.sprite = sprites[reverse ? count - index - 1 : index];
                
                yield return wait;
                index++;
            }

            // Animating is cleared and completion runs only when the sequence reaches its end; a
            // sequence stopped by a newer PlayAnimation calls neither.
            Animating = false;
            
            if (completion != null)
            {
                completion();
            }

        }

        /// <summary>
        /// When no sequence is listed for the animation, this returns null and whatever is already
        /// playing continues.
        /// </summary>
        public Coroutine PlayAnimation(TrashBinAnimation animation, bool reverse= false, float fps = 30f, Action completion = null)
        {
            SpritesPerAnimation? spritesPerAnimation = null;
            
            foreach (var sprite in SpritesPerAnimations)
            {
                if (sprite.Animation == animation)
                {
                    spritesPerAnimation = sprite;
                    break;
                }
            }

            if (!spritesPerAnimation.HasValue)
            {
                return null;
            }

            // StopAllCoroutines ends every coroutine on this component, not just the previous
            // sequence.
            StopAllCoroutines();
            Animating = false;
            
            return StartCoroutine(PlayAnimationCoroutine(spritesPerAnimation.Value.Sprites, reverse, fps, completion));
        }

        public void ResetOriginalSprite()
        {
            spriteRenderer.sprite = originalSprite;
        }

        /// <summary>
        /// Does nothing if the animation is not listed or the index is past its last frame, and it
        /// does not stop a running sequence, which replaces the frame on its next step.
        /// </summary>
        public void SetFrame(TrashBinAnimation animation, int index)
        {
            SpritesPerAnimation? spritesPerAnimation = null;
            
            foreach (var sprite in SpritesPerAnimations)
            {
                if (sprite.Animation == animation)
                {
                    spritesPerAnimation = sprite;
                    break;
                }
            }

            if (spritesPerAnimation.HasValue)
            {
                if (spritesPerAnimation.Value.Sprites.Length > index)
                {
                    spriteRenderer.sprite = spritesPerAnimation.Value.Sprites[index];
                }
            }
        }
    }
}
