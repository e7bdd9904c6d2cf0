/*
 * Moves one arrow's visual to follow its ArrowData while in flight, spinning the weapon model
 * around the flight axis. Once an impact is reported, it stops following the data and stays where
 * the arrow stuck.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Milelix.Rpg
{
    public class ArrowView : MonoBehaviour
    {
        private Vector3 _velocity;

        private ArrowData _arrow;
        private WeaponView _weaponView;
        private float angle;

        public void Init(ArrowData arrow)
        {
            _arrow = arrow;
            _velocity = arrow.VelocityVector;

            // The weapon model is a child, so it follows this transform and can be spun on its own
            // local axis.
            _weaponView = Instantiate(arrow.Config.WeaponView, transform);

            // Random starting spin so that arrows fired together do not look identical.
            angle = UnityEngine.Random.value * 360f;
            
            transform.position = arrow.Position;
            transform.forward = _velocity;
        }
        
        private void Update()
        {
            // Cleared by either OnImpact overload, which stops the arrow from following the data
            // once it has stuck.
            if (_arrow == null)
            {
                return;
            }
            
            transform.position = _arrow.Position;
            transform.forward = _arrow.VelocityVector;

            // Spins the model at 1000 degrees per second around its local z axis, which points
            // along the flight direction.
            angle += Time.deltaTime * 1000;
            _weaponView.transform.localEulerAngles = new Vector3(0f, 0f, angle);

            _velocity =
                Logic.PhysicHelper.RecalculateArrowVelocity(_velocity, _arrow.Config.RangeGravityCoefficient,
                    Time.deltaTime);
        }

        /// <summary>
        /// Places the arrow at the hit point, pointing into the surface. Each axis gets a jitter in
        /// the range ±0.2, so stuck arrows lean at slightly different angles.
        /// </summary>
        public void OnImpact(RaycastHit hit)
        {
            _arrow = null;
            transform.position = hit.point;
            Vector3 random = new Vector3(GetRnd(), GetRnd(), GetRnd());
            transform.forward = - hit.normal + random;
        }

        /// <summary>
        /// Parenting to the bone makes the stuck arrow move with the animated body.
        /// </summary>
        public void OnImpact(BoneView bone)
        {
            _arrow = null;
            transform.position = bone.GetRandomPosition();
            transform.SetParent(bone.transform);
        }

        float GetRnd()
        {
            return UnityEngine.Random.Range(-0.2f, 0.2f);
        }
    }
}
