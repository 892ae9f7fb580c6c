/*
 * Spins the transform while idle and gives it a temporary speed boost on each activation. Update
 * runs only while idle: it eases the angle toward one base-speed step ahead at a rate scaled by
 * the summed speed factor, and turns the optional Piston the opposite way. Each StartActive adds a
 * boost entry that follows the curve for its duration. It also plays the sound at a higher pitch
 * the more boosts are running.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
  public class MachinePartSpinnable : MachinePart
  {
    public bool DirectionCCW;
    public Transform Piston;
    public CurveAndDuration ActiveCurveAndDuration;
    public Vector3 RotationBaseSpeed = new Vector3(0,0,60f);
    public float SpeedScaleFactor = 1f;
    public float ActiveMultiplier = 10f;
    private bool idle = false;
    private Vector3 currentAngle;
    /// <summary>
    /// Holds the boost of each running activation, keyed by the frame it started in. Two
    /// activations started in the same frame share one entry.
    /// </summary>
    private Dictionary<int, float> ActiveSpeedScaleAdditions = new Dictionary<int, float>();

    public override void StartActive(bool fromExternal = false)
    {
      if (!fromExternal)
      {
        TriggerExternals();
      }

      StartCoroutine(ActiveRoutine());
    }

    public override void StartIdle(bool fromExternal = false)
    {
      idle = true;
    }

    public override void StopActive(bool fromExternal = false)
    {
      
    }

    public override void StopIdle(bool fromExternal = false)
    {
      idle = false;
    }

    private IEnumerator ActiveRoutine()
    {
      int additionsKey = Time.frameCount;
      // The pitch is 1.1 when no other boost is running and 1.3 when two are.
      MasterAudio.PlaySound(SoundName, 1f, 1f + ((ActiveSpeedScaleAdditions.Count() + 1) * .1f));
      float startTime = Time.time;
      float endTime = startTime + ActiveCurveAndDuration.Duration;
      while (Time.time < endTime)
      {
        float currentEval = (Time.time - startTime) / ActiveCurveAndDuration.Duration;
        // With the default multiplier of 10 and a curve value of 0.5, this boost adds 5 to the
        // base factor of 1.
        float scaleFactorAddition = this.ActiveMultiplier * ActiveCurveAndDuration.Curve.Evaluate(currentEval);
        ActiveSpeedScaleAdditions[additionsKey] = scaleFactorAddition;
        yield return null;
      }
      ActiveSpeedScaleAdditions.Remove(additionsKey);
    }

    private float GetSpeedScaleFactorSum()
    {
      return this.SpeedScaleFactor + ActiveSpeedScaleAdditions.Values.Sum();
    }

    public void Update()
    {
      if (!idle) { return; }

      Vector3 targetEulers = transform.localEulerAngles + (RotationBaseSpeed * GetDirection());
      float speedScaleFactorSum = GetSpeedScaleFactorSum();
      // LerpAngle takes the shorter way round and clamps its fraction at 1. At 60 frames per
      // second and a factor sum of 1, the angle covers a sixtieth of the 60-degree step each
      // frame, about 60 degrees per second.
      currentAngle = new Vector3(
        Mathf.LerpAngle(currentAngle.x, targetEulers.x, Time.deltaTime * speedScaleFactorSum),
        Mathf.LerpAngle(currentAngle.y, targetEulers.y, Time.deltaTime * speedScaleFactorSum),
        Mathf.LerpAngle(currentAngle.z, targetEulers.z, Time.deltaTime * speedScaleFactorSum));
      transform.localEulerAngles = currentAngle;
      if (Piston)
      {
        Piston.localEulerAngles = Vector3.zero - currentAngle;
      }

    }

    private int GetDirection()
    {
      return !DirectionCCW ? -1 : 1;
    }

    public void FlipDirection()
    {
      DirectionCCW = !DirectionCCW;
    }

  }
}
