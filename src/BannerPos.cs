/*
 * Every frame, moves this object to the main camera's bottom-left viewport corner, nine world
 * units ahead.
 */
using UnityEngine;

[System.Serializable]
public class BannerPos : MonoBehaviour
{
	public BannerPos ()
	{
	}

	public virtual void Start ()
	{

	}

	public virtual void Update ()
	{
		this.gameObject.transform.position = Camera.main.ViewportToWorldPoint (new Vector3 (0, 0, 9));
	}

	public virtual void Main ()
	{

	}
}
