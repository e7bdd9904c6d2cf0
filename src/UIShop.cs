/*
 * Empty component that adds no behaviour to its GameObject.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class UIShop : MonoBehaviour
    {
    }
}
