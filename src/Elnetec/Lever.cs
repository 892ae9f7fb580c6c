/*
 * Turns a physics-driven lever's rotation into up and down events. FixedUpdate watches the
 * Rigidbody2D angle, and when it passes the threshold for the opposite state it flips LeverUp and
 * calls TriggerMachine. TriggerMachine snaps the lever back to its Awake position, stops its spin
 * and fires the event for the new state.
 */
using UnityEngine;
using UnityEngine.Events;
using Elnetec.Utilities;

namespace Elnetec
{
  public class Lever : MonoBehaviour
  {
    public bool DebugOutput = false;
    public string LeverClickSound;

    public UnityEvent OnLeverUp = new UnityEvent();
    public UnityEvent OnLeverDown = new UnityEvent();

    /// <summary>
    /// UpAngle and DownAngle form a dead band. With the defaults, an up lever goes down only below
    /// -110 and a down lever returns up only above -70, so wobble around -90 changes nothing.
    /// </summary>
    public float UpAngle = -70f;
    public float DownAngle = -110f;
    public float LeverSpeedSoundRatio = 1f;

    private Rigidbody2D rigidbody = null;
    private Vector3 originalLocalPosition = Vector3.zero;

    public bool LeverUp = true;

    private void Awake()
    {
      originalLocalPosition = transform.localPosition;
    }

    private void Start()
    {
      rigidbody = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
      if ( DebugOutput )
      {
        Debug.Log("Lever rigidbody rotation: " + rigidbody.rotation);
      }

      if ( LeverUp )
      {
        if ( rigidbody.rotation < DownAngle )
        {
          LeverUp = false;
          TriggerMachine();
        }
      }
      else
      {
        if ( rigidbody.rotation > UpAngle )
        {
          LeverUp = true;
          TriggerMachine();
        }
      }
    }

    private void LateUpdate()
    {
      
    }

    private void TriggerMachine()
    {
      // LeverUp is already flipped when this runs, so each crossing fires exactly one event, and
      // it matches the new state.
      transform.localPosition = originalLocalPosition;
      rigidbody.angularVelocity = 0;
      
      if ( LeverUp )
      {
        OnLeverUp.Invoke();
      }
      else
      {
        OnLeverDown.Invoke();  
      }
    }

  }
}
