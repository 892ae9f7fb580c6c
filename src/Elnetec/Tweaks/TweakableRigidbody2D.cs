/*
 * Exposes a Rigidbody2D's mass, drag and gravity settings as static tweakables, so the panel shows
 * one row per property that drives every instance. The colors group related rows visually.
 */
using UnityEngine;

namespace Elnetec.Tweaks
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class TweakableRigidbody2D : MonoBehaviour
    {
        [Tweakable(Static = true, Color = "magenta")]
        public bool UseAutoMass { set {rb.useAutoMass = value;} get{return rb.useAutoMass;}}
        [Tweakable(Static = true, Color = "magenta")]
        public float Mass { set {rb.mass = value;} get{return rb.mass;}}

        [Tweakable(Static = true, Color = "green")]
        public float LinearDrag { set {rb.drag = value;} get{return rb.drag;}}
        [Tweakable(Static = true, Color = "green")]
        public float AngularDrag { set {rb.angularDrag = value;} get{return rb.angularDrag;}}

        [Tweakable(Static = true, Color = "black")]
        public float GravityScale { set {rb.gravityScale = value;} get{return rb.gravityScale;}}

        /// <summary>
        /// Assigned in OnEnable; the properties dereference it, so they need the component to have
        /// been enabled first.
        /// </summary>
        Rigidbody2D rb;
        
        void OnEnable()
        {
            rb = GetComponent<Rigidbody2D>();
        }
    }
}
