/*
 * Declares a Unity component with no behaviour; its Main method is empty.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundController : MonoBehaviour
{
    public virtual void Main()
    {
    }
}
