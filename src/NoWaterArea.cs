/*
 * Holds a box and draws it in the editor as a solid gizmo at its own center and size.
 */
using UnityEngine;

namespace Milelix.Rpg
{
  public class NoWaterArea : MonoBehaviour
  {
      public Bounds Bounds;
      
      private void OnDrawGizmos()
      {
          Gizmos.DrawCube(Bounds.center, Bounds.size);
      }
  }
}
