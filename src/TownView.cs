/*
 * When enabled, switches the soundtrack to menu mode and sets the ambient sky colour to half
 * white. Dispose destroys the town's GameObject.
 */
namespace Milelix.Rpg
{
    using UnityEngine;

    public class TownView : MonoBehaviour
    {
        public BuildingView[] BuildingViews;
        
        private void OnEnable()
        {
            Logic.Soundtrack.SetMode(SoundtrackMode.Menu);
            RenderSettings.ambientSkyColor = Color.white * 0.5f;
        }

        public void Dispose()
        {
            Destroy(gameObject);
        }
    }
}
