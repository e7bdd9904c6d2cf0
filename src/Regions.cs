/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class Regions : MonoBehaviour
    {
        
    }
}
