/*
 * Every frame, shows the two select buttons only while the player has a selected target, and moves
 * the dynamic one over the target's screen position.
 */
using UnityEngine;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UISelectedObject : MonoBehaviour
    {
        public RectTransform SelectStaticButton;
        public RectTransform SelectDynamicButton;

        private void Update()
        {
            var controller = Logic.WorldController.PlayerUnitController;
            var hasSelectTarget = controller.Input.SelectedTarget != null;
            
            SelectStaticButton.gameObject.SetActive(hasSelectTarget);
            SelectDynamicButton.gameObject.SetActive(hasSelectTarget);

            if (!hasSelectTarget)
            {
                return;
            }

            var screenPos = Camera.main.WorldToScreenPoint(controller.Input.SelectedTarget.Position);

            // Targets behind the camera project with negative z, so the button is pushed
            // off-screen instead.
            if (screenPos.z < 0)
            {
                screenPos = Vector3.up * 5000;
            }
            
            SelectDynamicButton.position = screenPos;
        }
    }
}
