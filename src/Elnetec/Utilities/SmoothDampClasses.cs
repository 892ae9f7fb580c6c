/*
 * Small per-frame integrators for values that should move gradually. AcceleratingValue steps a
 * value by speed and speed by acceleration, clamping both; the SmoothDamp wrappers keep the value
 * and the velocity that Unity's SmoothDamp functions need carried between frames, so one instance
 * should be updated once per frame toward its target.
 */
using UnityEngine;

namespace Elnetec.Utilities
{
    [System.Serializable]
    public class AcceleratingValue
    {
        public float Value;
        public float Speed;
        public float Acceleration;
        /// <summary>
        /// The float.MinValue and float.MaxValue defaults leave speed and value effectively
        /// unbounded until set.
        /// </summary>
        public float MinSpeed = float.MinValue;
        public float MinValue = float.MinValue;
        public float MaxSpeed = float.MaxValue;
        public float MaxValue = float.MaxValue;

        public AcceleratingValue(float startValue = 0f, float startSpeed = 0f, float startAcceleration = 0f)
        {
            Value = startValue;
            Speed = startSpeed;
            Acceleration = startAcceleration;
        }

        public void Update()
        {
            Update(Time.deltaTime);
        }
        public void Update(float deltaTime)
        {
            // Speed is updated first and the new speed moves the value: Value 0, Speed 0,
            // Acceleration 10, deltaTime 0.1 gives Speed 1 and Value 0.1. Speed is not reset when
            // Value hits a limit.
            Speed = Mathf.Clamp(Speed + Acceleration * deltaTime, MinSpeed, MaxSpeed);
            Value = Mathf.Clamp(Value + Speed * deltaTime, MinValue, MaxValue);
        }

        public override string ToString()
        {
            return "AcceratingValue[Value: " + Value + ", Speed: " + Speed + ", Acceleration: " + Acceleration + "]";
        }
    }

    public class Vector2SmoothDamp
    {

        public Vector2 Value;
        public float SmoothTime;
        /// <summary>
        /// If Value is set directly, the old Velocity still applies on the next Update.
        /// </summary>
        public Vector2 Velocity;

        public Vector2SmoothDamp(Vector2 startingValue, float smoothTime)
        {
            Value = startingValue;
            SmoothTime = smoothTime;
            Velocity = Vector2.zero;
        }

        public Vector2 Update(Vector2 targetValue, float? deltaTime = null)
        {
            // Speed is unlimited; a null deltaTime means Time.deltaTime, and any other value lets
            // the caller step with its own clock.
            Value = Vector2.SmoothDamp(Value, targetValue, ref Velocity, SmoothTime, float.PositiveInfinity, deltaTime ?? Time.deltaTime);
            return Value;
        }

        public override string ToString()
        {
            return "Vector2SmoothDamp - SmoothTime = " + SmoothTime + " - Velocity = " + Velocity + " - Value = " + Value;
        }

    }

    public class Vector3SmoothDamp
    {

        public Vector3 Value;
        public float SmoothTime;
        public Vector3 Velocity;

        public Vector3SmoothDamp(Vector3 startingValue, float smoothTime)
        {
            Value = startingValue;
            SmoothTime = smoothTime;
            Velocity = Vector3.zero;
        }

        public Vector3 Update(Vector3 targetValue)
        {
            // Uses Unity's default frame time and speed limit, unlike the Vector2 version.
            Value = Vector3.SmoothDamp(Value, targetValue, ref Velocity, SmoothTime);
            return Value;
        }

        public Vector3 Update(Vector2 targetValue)
        {
            // Only x and y are followed; z stays at its current value.
            return Update(new Vector3(targetValue.x, targetValue.y, Value.z));
        }

        public override string ToString()
        {
            return "Vector3SmoothDamp - SmoothTime = " + SmoothTime + " - Velocity = " + Velocity + " - Value = " + Value;
        }

    }

    public class FloatSmoothDamp
    {

        public float Value;
        public float SmoothTime;
        public float Velocity;

        public FloatSmoothDamp(float startingValue, float smoothTime)
        {
            Value = startingValue;
            SmoothTime = smoothTime;
            Velocity = 0f;
        }

        public float Update(float targetValue)
        {
            Value = Mathf.SmoothDamp(Value, targetValue, ref Velocity, SmoothTime);
            return Value;
        }

        public override string ToString()
        {
            return "FloatSmoothDamp - SmoothTime = " + SmoothTime + " - Velocity = " + Velocity + " - Value = " + Value;
        }

    }

    public class AngleSmoothDamp
    {

        public float Value;
        public float SmoothTime;
        public float Velocity;

        public AngleSmoothDamp(float startingValue, float smoothTime)
        {
            Value = startingValue;
            SmoothTime = smoothTime;
            Velocity = 0f;
        }

        public float Update(float targetValue)
        {
            // Moves along the shorter way round: from 350 toward 10 it goes up through 360, a
            // change of +20 rather than -340. Value is not wrapped, so it can leave 0 to 360.
            Value = Mathf.SmoothDampAngle(Value, targetValue, ref Velocity, SmoothTime);
            return Value;
        }

        public override string ToString()
        {
            return "AngleSmoothDamp - SmoothTime = " + SmoothTime + " - Velocity = " + Velocity + " - Value = " + Value;
        }

    }
}
