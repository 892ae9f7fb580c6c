/*
 * Every frame, in edit mode too, scales the object uniformly so its rect fits within the maxWidth
 * and maxHeight fractions of its parent's rect, and never enlarges it.
 */
using UnityEngine;



namespace ZendaTra
{

[ExecuteInEditMode]
public class Scaler : MonoBehaviour {
	public float maxWidth = 1f;
	public float maxHeight = 1f;

	void Update()
	{
		RectTransform rt = GetComponent<RectTransform>();
		RectTransform parent = (transform.parent != null ? transform.parent.GetComponent<RectTransform>() : null);
		float ws = 1;
		float w = rt.rect.width;
		float pw = (parent != null  ? parent.rect.width : 0);
		// For example, width 200 in a 300-wide parent with maxWidth 0.5 gives 150/200 = 0.75. With
		// no parent, pw is 0 and ws becomes 0.
		if (w > 0) ws = Mathf.Min(1, pw * maxWidth / w);

		float hs = 1;
		float h = rt.rect.height;
		float ph = (parent != null ? parent.rect.height : 0);
		if (h > 0) hs = Mathf.Min(1, ph * maxHeight / h);

		float s = Mathf.Min (ws, hs);
		this.transform.localScale = new Vector3(s, s, 1);
	}
}
}
