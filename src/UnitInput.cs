/*
 * Holds one unit's input: look direction, forward move amount, requested action, and focus and
 * selected targets. Reset clears the per-tick fields but keeps LookAxis and SelectedTarget.
 */
using UnityEngine;

namespace Milelix.Rpg
{
	public class UnitInput
	{
		public Vector3 LookAxis = Vector3.forward;
		public float MoveForwardAxis;
		public UnitActionTypes TargetAction;
		public VisibleObjectState FocusTarget;
		public VisibleObjectState SelectedTarget;

		public UnitInput()
		{
		}

		public void Reset()
		{
			MoveForwardAxis = 0;
			FocusTarget = null;
			TargetAction = UnitActionTypes.None;
		}
	}
}
