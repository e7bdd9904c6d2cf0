/*
 * Asset of tunable simulation values covering visibility refresh, physics, climbing, river flow,
 * talk animation and per-action turn multipliers, reached through BootConfig.I. The field
 * initializers act only as defaults for new assets, since values saved in an asset override them.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "SimulationConfig", menuName = "RpgBase/SimulationConfig")]
    public class SimulationConfig : ScriptableObject
    {
        public static SimulationConfig I => BootConfig.I.Simulation;
        
        public float AttackTargetVisibleDuration = 10f;
        public float UpdateVisibleListMinInterval = 1f;
        public float PlayerUpdateVisibleListMinInterval = 0.3f;
        public float AirFrictionXZ = 1f;
        public float GravityAcceleration = 6f;
        public float GroundToPhysicCenterOffset = 1f;
        public float UnitColliderRadius = 0.2f;
        public float PhysicSafeDist = 0.01f; 
        public float ClimbHeight = 1.5f;
        public float ClimbBigHeight = 4f;
        public float GlobalRiverDeep = 10f;
        public float GlobalRiverMinSpeed = 0.5f;
        public float GlobalRiverMaxSpeed = 5f;
        public float GlobalRiverSpeedByAngleMultiplier = 0.2f;
        public AnimationCurve TalkAnimation;
        public ActionsTurnYMultipliers ActionsTurnYMultipliers;
    }
}
