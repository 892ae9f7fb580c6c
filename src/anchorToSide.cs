/*
 * Serializable Unity component whose constructor, Awake and Main have empty bodies.
 */
using UnityEngine;

[System.Serializable]
public class anchorToSide : MonoBehaviour
{
    public anchorToSide()
    {
    }

    public virtual void Awake()
    {
    }

    public virtual void Main()
    {
    }
}
