/*
 * Abstract base for world objects that hold items. It owns a ContainerData and acts as its
 * IContainer, taking the weight limit from ContainerConfig. Save and load hooks forward to that
 * data; after loading, the config and the back-reference are restored before the inventory is
 * rebuilt.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Milelix.Rpg
{
	public abstract class ContainerState : VisibleObjectState, IContainer
	{
		public ContainerData ContainerData;

		[JsonIgnore]
		public ContainerConfig ContainerConfig { get; private set; }

		[JsonIgnore]
		public virtual float MaxContainerWeight { get { return ContainerConfig.MaxInventoryWeight; } }

		[JsonIgnore]
		public string Name { get { return VisibleObjectConfig.name; } }

		[JsonIgnore]
		public virtual bool FreeMode { get { return true; } }

		protected ContainerState() : base()
		{
		}

		protected ContainerState(ulong id, ContainerConfig config, Vector3 position, Quaternion rotation) : base(id, config, position, rotation)
		{
			ContainerConfig = config;
			ContainerData = new ContainerData(this);
		}

		public override void OnBeforeSerialize()
		{
			base.OnBeforeSerialize();
			ContainerData.OnBeforeSerialize();
		}

		public override void OnAfterDeserialize()
		{
			base.OnAfterDeserialize();
			// The as cast yields null when the loaded config is not a ContainerConfig, and
			// MaxContainerWeight would then throw.
			ContainerConfig = VisibleObjectConfig as ContainerConfig;
			// The back-reference is JsonIgnore, so it has to be re-set after every load.
			ContainerData.Container = this;
			ContainerData.OnAfterDeserialize();
		}
	}
}
