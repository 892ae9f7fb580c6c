/*
 * A concrete UnityEvent subclass that carries a ProductConfig.Config, so Unity can serialize it
 * and show its listeners.
 */
using System;
using UnityEngine.Events;

namespace Elnetec
{
  [Serializable]
  public class UnityEventProductConfig : UnityEvent<ProductConfig.Config> { }
}
