/*
 * Quest entity with no data beyond its Id, which dialog conditions and results check.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "QuestConfig", menuName = "RpgBase/Unit/QuestConfig")]
    public class QuestConfig : EntityConfig
    {
    }
}
