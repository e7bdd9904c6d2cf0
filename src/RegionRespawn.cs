/*
 * Respawn definition for one region: level, area, spawn data, minimum respawn interval and
 * survivor threshold. An editor context-menu action derives the area from the spawn positions.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "RegionRespawn", menuName = "RpgBase/Spawn/RegionRespawn")]
    public class RegionRespawn : EntityConfig
    {
        [Tooltip("Уровень")]public int Level;
        [Tooltip("Область мира. Пока игрок находится в ней респаун не производится, что бы не плодить юнитов из воздуха")]
        public Bounds RegionArea;
        
        public SpawnData SpawnData;
        [Tooltip("Интервал в секундах, не чаще которого возможен респаун.")]
        public float RecoveryIntervalSeconds = 18000f;
        
        [FormerlySerializedAs("RecoveryLivesPercentLimit")] 
        [Tooltip("Сколько процентов выживших юнитов должно быть для респауна. Чем выше значение тем чаще респаун.")]
        public float NeedRespawnPercentLimit = 0.3f;

        [ContextMenu  ("RecalculateArea")]
        public void RecalculateArea()
        {
            // Min starts at positive infinity and max at negative infinity, so the first spawn
            // sets both. With no spawns they stay infinite, and the center computed below is NaN.
            var min = Vector3.positiveInfinity;
            var max = Vector3.negativeInfinity;
            foreach (var spawn in SpawnData.AllSpawns)
            {
                if (spawn.Position.x > max.x)
                    max.x = spawn.Position.x;
                if (spawn.Position.y > max.y)
                    max.y = spawn.Position.y;
                if (spawn.Position.z > max.z)
                    max.z = spawn.Position.z;

                if (spawn.Position.x < min.x)
                    min.x = spawn.Position.x;
                if (spawn.Position.y < min.y)
                    min.y = spawn.Position.y;
                if (spawn.Position.z < min.z)
                    min.z = spawn.Position.z;
            }

            // Center and half extents of the box that tightly encloses all spawn positions.
            var center = (min + max) / 2f;
            var halfExtent = max - center;
            // Each half extent is raised to at least 50, then 20 is added to the full size. For
            // example, spawns spanning x 0..40 give a half extent of 20, raised to 50, for a size
            // of 100 + 20 = 120.
            if (halfExtent.x < 50f)
                halfExtent.x = 50f;
            if (halfExtent.y < 50f)
                halfExtent.y = 50f;
            if (halfExtent.z < 50f)
                halfExtent.z = 50f;
            
            RegionArea = new Bounds(center, halfExtent * 2f + Vector3.one * 20f);
        }
    }
}
