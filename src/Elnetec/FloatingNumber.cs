/*
 * Pops up a short-lived label. After ShowDelay seconds it fires the event that matches the
 * requested specialness and reveals the text and circle. It then scales the object from zero to
 * one and floats it up by MoveUpYOffset. When the rise animation ends, the whole game object is
 * destroyed.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
	public class FloatingNumber : CustomComponent
	{
		public enum Specialness
		{
			Normal,
			Special,
			ExtraSpecial
		}

		public UnityEvent OnNormalShow;

		public UnityEvent OnSpecialShow;

		public UnityEvent OnExtraSpecialShow;

		[Header("Floating")]
		public float MoveUpYOffset;

		public CurveAndDuration MoveUp;

		public CurveAndDuration Scale;

		[Header("References")]
		public TextMesh Text;

		public SpriteRenderer Circle;

		public float ShowDelay = 0.2f;

		/// <summary>
		/// Label and circle stay hidden until the delayed show runs.
		/// </summary>
		private void Awake()
		{
			Text.gameObject.SetActive(false);
			Circle.gameObject.SetActive(false);
		}

		public void Show(string text, Specialness Specialness = Specialness.Normal)
		{
			CallAfter(ShowDelay, delegate
			{
				switch (Specialness)
				{
				case Specialness.Normal:
					if (OnNormalShow != null)
					{
						OnNormalShow.Invoke();
					}
					break;
				case Specialness.Special:
					if (OnSpecialShow != null)
					{
						OnSpecialShow.Invoke();
					}
					break;
				case Specialness.ExtraSpecial:
					if (OnExtraSpecialShow != null)
					{
						OnExtraSpecialShow.Invoke();
					}
					break;
				}
				Text.text = text;
				Text.gameObject.SetActive(true);
				Circle.gameObject.SetActive(true);
				// Scale resets to zero so the scale animation grows the number in from nothing.
				base.transform.localScale = Vector3.zero;
				StartCoroutine(base.transform.AnimateLocalScale(Vector3.one, Scale));
				// The target is taken from the local position when the delayed code runs. Only the
				// rise carries the destroy callback, so the rise duration sets the object's
				// lifetime.
				StartCoroutine(base.transform.AnimateLocalPosition(base.transform.localPosition + new Vector3(0f, MoveUpYOffset, 0f), MoveUp, delegate
				{
					Object.Destroy(base.gameObject);
				}));
			});
		}
	}
}
