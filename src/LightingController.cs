/*
 * Updates the lighting of the current world every frame. Update waits until a player unit exists,
 * then derives the global sun from the world time's fraction of a day. It classifies the camera
 * position by the first containing lighting area and sets the sun's visible intensity. It then
 * picks the zone transition tint and sets a camera-following minimum light, the ambient colour and
 * the fog. Other components read CurrentArea, CurrentGlobalSun and CurrentViewSun, which hold the
 * values from the latest Update.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class LightingController : MonoBehaviour
    {
        public static LightingController I => Logic.CurrentWorldGameObject.LightingController;

        public LightingZoneTransitions LightingZoneTransitions;
        public LightingAreaTypes CurrentArea
        {
            get { return _areaType; }
        }

        public Gradient AmbientGradient;
        public Light Sun;
        public Light MinLight;
        public LightingArea[] Areas;

        UnitState _player;
        float _minLightBaseRange;
        LightingAreaTypes _areaType;

        ClimaticConfig Climatic => Logic.CurrentWorldGameObject.ClimaticConfig;
        public float CurrentGlobalSun { get; private set; }

        public float CurrentViewSun => Sun.intensity;

        bool TryInit()
        {
            if (_player != null)
                return true;
            _player = Logic.WorldController?.PlayerUnitController?.UnitState;
            // MinLight's range is captured on each attempt until a player is found, so it holds
            // the scene value from before any scaling below.
            _minLightBaseRange = MinLight.range;
            if (_player != null)
                return true;
            return false;
        }

        void Update()
        {
            if (!TryInit() || WorldViewer.I.CameraController == null)
                return;

            UpdateSun();
            var cameraPoint = WorldViewer.I.CameraController.transform.position;
            _areaType = GetAreaType(cameraPoint);
            Sun.intensity = GetSunViewIntensity(_areaType);

            // Zero sun hides both tints; otherwise open areas get the dark tint and closed areas
            // the light tint.
            if (CurrentGlobalSun <= 0)
            {
                LightingZoneTransitions.SetNone();
            }
            else
            {
                if (_areaType==LightingAreaTypes.OpenDarkArea || _areaType==LightingAreaTypes.OpenLightArea)
                {
                    LightingZoneTransitions.SetDark();
                }
                else
                {
                    LightingZoneTransitions.SetLight();
                }
            }
            
            MinLight.transform.position = cameraPoint;
            // Complements the sun, so at full sun 1 the minimum light is off, and in closed areas
            // (sun 0) it is at 1.
            MinLight.intensity = 1 - Sun.intensity;
            // Range scales with the night vision multiplier; for example, base 10 with multiplier
            // 1.5 gives 15.
            MinLight.range = _minLightBaseRange * Logic.Shop.GetGameplayMultiplier(GameplayMultiplierTypes.NightVision);
            RenderSettings.ambientSkyColor = AmbientGradient.Evaluate(Sun.intensity);
            if (CameraController.I != null)
                RenderSettings.fogDensity = CameraController.I.UnderWater ? 0.3f : 0.01f;
        }

        void UpdateSun()
        {
            // Wraps world time into one day; for example, day duration 600 and time 750 give 150 /
            // 600 = 0.25.
            var dayFraction = (float)((Logic.GameState.World.CurrentTime % Climatic.DayDuration) / Climatic.DayDuration);
            CurrentGlobalSun = Climatic.SunLighting.Evaluate(dayFraction);

            // Maps the fraction to pitch so that 0.25 gives 0 degrees, 0.5 gives 90 and 0 gives
            // -90.
            var sunPitch = (dayFraction - 0.25f) * 360;
            Sun.transform.eulerAngles = new Vector3(sunPitch, 0, 0);
        }

        float GetSunViewIntensity(LightingAreaTypes areaType)
        {
            if (areaType == LightingAreaTypes.OpenDarkArea || areaType == LightingAreaTypes.OpenLightArea)
            {
                return CurrentGlobalSun;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The first matching area in array order wins, so overlapping areas resolve by their
        /// order; a point in no area counts as open dark.
        /// </summary>
        LightingAreaTypes GetAreaType(Vector3 point)
        {
            foreach (var lightingArea in Areas)
            {
                if (lightingArea.Contain(point))
                {
                    return lightingArea.Type;
                }
            }

            return LightingAreaTypes.OpenDarkArea;
        }

        public bool IsIlluminated(Vector3 point)
        {
            var areaType = GetAreaType(point);
            if (areaType == LightingAreaTypes.ClosedDarkArea)
                return false;
            if (areaType == LightingAreaTypes.ClosedLightArea || areaType == LightingAreaTypes.OpenLightArea)
                return true;
            // Only open dark areas reach here, and they are lit while the global sun is above
            // zero.
            return CurrentGlobalSun > 0;
        }
    }
}
