/*
 * Places weapon views on the unit's mount points. Init subscribes to fighting state and equipment
 * changes. Each change destroys the previously spawned views and spawns one view per weapon config
 * in the current equipment. A view goes under the hand mount when the fighting state uses that
 * weapon, and under the sheath mount otherwise. Two editor context-menu commands manage the
 * mounts: CloneFromTemplate copies missing mounts from another view by matching parent bone names,
 * and RemoveAll destroys them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UnitEquipmentsView : ObjectViewComponent
    {
        /// <summary>
        /// Source of mounts for CloneFromTemplate.
        /// </summary>
        public UnitEquipmentsView Template_EditorOnly;
        public Transform OneHand;
        public Transform OneHandSheath;
        public Transform TwoHand;
        public Transform TwoHandSheath;
        public Transform Bow;
        public Transform BowSheath;
        public Transform Crossbow;
        public Transform CrossbowSheath;
        public Transform Shield;
        public Transform ShieldSheath;
        /// <summary>
        /// The helmet has a single mount, used regardless of fighting state.
        /// </summary>
        public Transform Helmet;

        /// <summary>
        /// Editor context menu only; destroys the mount objects, so the fields read as null after.
        /// </summary>
        [ContextMenu("RemoveAll")]
        private void RemoveAll()
        {
            foreach (var mount in new[] { Bow, Crossbow, Helmet, Shield, BowSheath, CrossbowSheath, OneHand,
                         ShieldSheath, TwoHand, OneHandSheath, TwoHandSheath })
            {
                if (mount != null) DestroyImmediate(mount.gameObject);
            }
        }
        
        [ContextMenu("CloneFromTemplate")]
        private void CloneFromTemplate()
        {
            // Each field is filled only when it is empty and the template has it, so running the
            // command twice adds nothing new.
            TryClone(Template_EditorOnly.Bow, ref Bow);
            TryClone(Template_EditorOnly.Crossbow, ref Crossbow);
            TryClone(Template_EditorOnly.Helmet, ref Helmet);
            TryClone(Template_EditorOnly.Shield, ref Shield);
            TryClone(Template_EditorOnly.BowSheath, ref BowSheath);
            TryClone(Template_EditorOnly.CrossbowSheath, ref CrossbowSheath);
            TryClone(Template_EditorOnly.OneHand, ref OneHand);
            TryClone(Template_EditorOnly.ShieldSheath, ref ShieldSheath);
            TryClone(Template_EditorOnly.TwoHand, ref TwoHand);
            TryClone(Template_EditorOnly.OneHandSheath, ref OneHandSheath);
            TryClone(Template_EditorOnly.TwoHandSheath, ref TwoHandSheath);
        }

        void TryClone(Transform templateTransform, ref Transform currentTransform)
        {
            // An existing mount is never replaced.
            if (currentTransform != null)
                return;
            if (templateTransform == null)
                return;
            // The template mount must have a parent; its bone is looked up by name anywhere below
            // this transform.
            var parentName = templateTransform.parent.name;
            // Takes the first transform with that name, including inactive ones and this object
            // itself, so with duplicated bone names whichever comes first in hierarchy order is
            // used.
            var parentInChild = GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == parentName);
            if (parentInChild == null)
            {
                // Logs a message and gives up when no bone with that name exists.
                Debug.Log("Не удалось найти похожую кость");
                return;
            }
            var newTransform = Instantiate(templateTransform, parentInChild);
            // The local pose is copied so the mount sits relative to the matching bone as it did
            // in the template.
            newTransform.localPosition = templateTransform.localPosition;
            newTransform.localRotation = templateTransform.localRotation;
            newTransform.name = templateTransform.name;
            currentTransform = newTransform;
        }

        /// <summary>
        /// Views spawned by the last OnEquipmentChanged, destroyed on the next one.
        /// </summary>
        List<WeaponView> spawnedViews = new List<WeaponView>();

        UnitState _unitState;

        protected override void Init()
        {
            _unitState = this.ObjectView.VisibleObjectState as UnitState;

            _unitState.OnFightingStateChanged += OnEquipmentChanged;
            _unitState.OnEquipmentChanged += OnEquipmentChanged;

            OnEquipmentChanged();
        }

        void OnEquipmentChanged()
        {
            foreach (var spawnedView in spawnedViews)
            {
                // Unity's Destroy takes effect at the end of the frame, so old and new views
                // coexist until then.
                Destroy(spawnedView.gameObject);
            }

            spawnedViews.Clear();

            foreach (var equipConfig in _unitState.CurrentEquipment)
            {
                // Non-weapon equipment is skipped here.
                if (!(equipConfig is WeaponEquipConfig config))
                    continue;
                var container = GetCurrentContainer(config.EquipType);
                // Types without a mount (none, spear, daggers) and unassigned mount fields spawn
                // nothing.
                if (container == null)
                    continue;
                var newWeapon = Instantiate(config.WeaponView, container);
                // The world pose is set to the container's, so any offset in the prefab's root
                // pose is discarded.
                newWeapon.transform.position = container.position;
                newWeapon.transform.rotation = container.rotation;
                spawnedViews.Add(newWeapon);
            }
        }

        Transform GetCurrentContainer(EquipType equipType)
        {
            switch (equipType)
            {
                case EquipType.None:
                    return null;
                case EquipType.OneHand:
                    // Melee puts one-hand, two-hand and shield in hand and range puts bow and
                    // crossbow in hand; any other state sheathes them all.
                    return _unitState.FightingState == UnitFightingStates.Melee ? OneHand : OneHandSheath;
                case EquipType.TwoHand:
                    return _unitState.FightingState == UnitFightingStates.Melee ? TwoHand : TwoHandSheath;
                case EquipType.Spear:
                    return null;
                case EquipType.Daggers:
                    return null;
                case EquipType.CrossBow:
                    return _unitState.FightingState == UnitFightingStates.Range ? Crossbow : CrossbowSheath;
                case EquipType.Bow:
                    return _unitState.FightingState == UnitFightingStates.Range ? Bow : BowSheath;
                case EquipType.Shield:
                    return _unitState.FightingState == UnitFightingStates.Melee ? Shield : ShieldSheath;
                case EquipType.Helmet:
                    return Helmet;
                default:
                    return null;
            }
        }

        protected override void OnDispose()
        {
            // Null when Init never ran.
            if (_unitState == null)
                return;
            _unitState.OnFightingStateChanged -= OnEquipmentChanged;
            _unitState.OnEquipmentChanged -= OnEquipmentChanged;
        }
    }
}
