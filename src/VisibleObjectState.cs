/*
 * Base state of every object placed in the world. It holds the position, rotation and velocity,
 * and keeps their serialized copies as vector data. Setting Position notifies the world's position
 * cache. The constructor and deserialization write the backing field directly, so they do not
 * notify. VisibleObjectConfig is rebuilt from ConfigId after loading, and it supplies the focus
 * offset used by the point helpers.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Milelix.Rpg
{
	public class VisibleObjectState : IPositionGetter, ISerializable
	{
		public int ConfigId;
		public ulong Id;
		public Vector3Data PosData;
		public Vector3Data RotData;
		public Vector3Data VelData;

		[JsonIgnore]
		public virtual float MaxViewDist => 10f;

		[JsonIgnore] 
		private Vector3 _position;

		[JsonIgnore]
		public Vector3 Position
		{
			// The setter is the only path here that notifies the position cache.
			get => _position;
			set
			{
				_position = value;
				OnPositionUpdated();
			}
		}

		protected virtual void OnPositionUpdated()
		{
			// Null-conditional, so nothing is notified while no position cache exists.
			Logic.WorldController.PositionsCash?.OnPositionUpdated(this);
		}

		[JsonIgnore]
		public Quaternion Rotation;
		[JsonIgnore]
		public Vector3 Velocity;
		[JsonIgnore]
		public Vector3 ForwardAxis => Rotation * Vector3.forward;
		[JsonIgnore]
		public Vector3 RightAxis => Rotation * Vector3.right;
		[JsonIgnore]
		public Vector3 UpAxis => Rotation * Vector3.up;
		[JsonIgnore]
		public virtual bool NeedRespawn => true;

		/// <summary>
		/// Rotates by the shortest turn from the current up axis to the new one, and applies the
		/// same turn to velocity so motion stays aligned with the body.
		/// </summary>
		public void SetUpAxis(Vector3 upAxis)
		{
			var addRotation = Quaternion.FromToRotation(UpAxis, upAxis);
			Rotation = addRotation * Rotation;
			Velocity = addRotation * Velocity;
		}

		/// <summary>
		/// The config offset is rotated with the object, so the point turns together with it.
		/// </summary>
		public Vector3 GetFocusPoint()
		{
			return _position + Rotation * VisibleObjectConfig.FocusPoint;
		}

		/// <summary>
		/// Unlike GetFocusPoint, the offset is not rotated here, so this point keeps the same
		/// height whatever the object's rotation.
		/// </summary>
		public Vector3 GetWaterBalancePoint()
		{
			return _position + VisibleObjectConfig.FocusPoint;
		}
        
		public Vector3 GetWaterSurfaceOffset()
		{
			return -VisibleObjectConfig.FocusPoint;
		}

		[JsonIgnore]
		public VisibleObjectConfig VisibleObjectConfig { get; private set; }

		protected VisibleObjectState()
		{
		}

		protected VisibleObjectState(ulong id, VisibleObjectConfig config, Vector3 position, Quaternion rotation)
		{
			VisibleObjectConfig = config;
			Id = id;
			_position = position;
			Rotation = rotation;
		}

		public virtual void OnBeforeSerialize()
		{
			// Rotation is stored as Euler angles and rebuilt with Quaternion.Euler when loaded.
			RotData = Vector3Data.Create(Rotation.eulerAngles);
			PosData = Vector3Data.Create(_position);
			VelData = Vector3Data.Create(Velocity);
			ConfigId = VisibleObjectConfig.Id;
		}

		public virtual void OnAfterDeserialize()
		{
			VisibleObjectConfig = ConfigRoster.I.TryGet<VisibleObjectConfig>(ConfigId);
			Rotation = Quaternion.Euler(RotData.Get());
			_position = PosData.Get();
			Velocity = VelData.Get();
		}

		public virtual UnitActionTypes GetPossibleAction(UnitState unit)
		{
			return UnitActionTypes.PickUp;
		}
	}
}
