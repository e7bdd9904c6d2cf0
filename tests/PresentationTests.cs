/*
 * Drives the game host with scripted clicks, axis inputs and timed runs, then checks what the
 * player sees and hears. The checks cover sun and fill light, sky, fog and sea tint, music clips,
 * camera placement and field of view, unit views with their gear and hits, environment objects
 * around the camera, and the global time scale. Each test starts with EnterWorld or Game.Start and
 * reads live objects through static singletons such as LightingController.I and
 * CameraController.I. Units are moved by setting their positions directly, and a short run lets
 * the presentation catch up before the asserts.
 */
using System.Linq;
using DZTimeScale;
using Milelix.Rpg;
using UnityEngine;
using Xunit;
using static Milelix.Tests.Game;

namespace Milelix.Tests
{
    /// <summary>Presentation jobs (light, music, camera, views, environment, time scale), played through the host.</summary>
    public class PresentationTests
    {

        /// <summary>
        /// Shorthand for the lighting singleton that every light assertion below reads.
        /// </summary>
        private static LightingController Lighting => LightingController.I;

        /// <summary>
        /// Finds a child under the world root's Environment node by relative path, such as
        /// "Windmill/Blades".
        /// </summary>
        private static Transform Env(string path) => Logic.WorldRoot.Find("Environment/" + path);

        /// <summary>
        /// Name of the clip on the soundtrack's AudioSource; the music test compares it to a clip
        /// name after each step.
        /// </summary>
        private static string Clip => Logic.Soundtrack.GetComponent<AudioSource>().clip.name;

        // Night comes 25 minutes after the start, through the debug menu's clock.
        private static void ToNight() => Game.Do("click DebugToggle", "click Time", "click Add +15 min", "click Add +10 min", "run 3");

        /// <summary>
        /// True when the unit is in the player controller's current visible set, which is how the
        /// night check sees vision shrink.
        /// </summary>
        private static bool Sees(UnitState unit) => Logic.WorldController.PlayerUnitController.VisibleUnits.Contains(unit);

        [Fact]
        public void DayAndNightLightTheWorldAndTheHouseStaysDark()
        {
            EnterWorld();
            // Reads the day as a fraction of an 1800-unit cycle: a CurrentTime of 2250 gives 450 /
            // 1800 = 0.25.
            var day = (float)(Logic.GameState.World.CurrentTime % 1800 / 1800);
            var sun = Lighting.Sun.intensity;
            Assert.Equal(Logic.CurrentWorldGameObject.ClimaticConfig.SunLighting.Evaluate(day), sun, 2);
            // The expected sun pitch is (day − 0.25) × 360, so day 0.25 gives 0° and day 0.5 gives
            // 90°; the start time must also be bright, with the sun above 0.2.
            Assert.True(sun > 0.2f && Quaternion.Angle(Lighting.Sun.transform.rotation, Quaternion.Euler((day - 0.25f) * 360, 0, 0)) < 1);
            // The fill light complements the sun, so a sun of 0.8 expects a fill of 0.2.
            Assert.Equal(1 - sun, Lighting.MinLight.intensity, 3);
            // Ambient sky, fog, sky dome and sea tint are all keyed on the sun intensity and
            // compared on the blue channel to three places.
            Assert.Equal(Lighting.AmbientGradient.Evaluate(sun).b, RenderSettings.ambientSkyColor.b, 3);
            Assert.Equal(RenderSettings.ambientSkyColor.b, RenderSettings.fogColor.b, 3);
            Assert.Equal(Env("SkyDome").GetComponent<SkyColor>().Gradient.Evaluate(sun).b, Env("SkyDome").GetComponent<Renderer>().material.color.b, 3);
            Assert.Equal(sun, Env("Sea").GetComponent<Renderer>().material.GetFloat(Shader.PropertyToID("_IntensityMt")), 3);
            // By day the street lamp is off and the outdoor dark overlay is fully opaque.
            Assert.Equal(0, Env("StreetLamp").GetComponent<Light>().intensity);
            Assert.Equal(1, Lighting.LightingZoneTransitions.DarkMaterial.GetColor("_TintColor").a);
            var rat = Unit("Rat");
            // The rat stands 25 units ahead of the player, a gap that is within sight by day.
            Player.Position = new Vector3(40, 0, 20);
            rat.Position = new Vector3(40, 0, 45);
            Game.Do("run 0.5");
            Assert.True(Sees(rat));

            // Inside the House the sun is off and the fill light at the camera is full.
            Player.Position = new Vector3(-10, 0, 11);
            // Three seconds give the lighting time to switch to the House's closed dark area.
            Game.Do("run 3");
            Assert.Equal(LightingAreaTypes.ClosedDarkArea, Lighting.CurrentArea);
            Assert.Equal(0, Lighting.Sun.intensity);
            Assert.Equal(1, Lighting.MinLight.intensity);
            // The fill light sits on the camera, so their distance must be zero.
            Assert.Equal(0, Vector3.Distance(CameraController.I.transform.position, Lighting.MinLight.transform.position), 3);
            // Indoors the light-zone overlay is shown and the dark one is hidden, the reverse of
            // outdoors.
            Assert.Equal(1, Lighting.LightingZoneTransitions.LightMaterial.GetColor("_TintColor").a);
            Assert.Equal(0, Lighting.LightingZoneTransitions.DarkMaterial.GetColor("_TintColor").a);

            // At night the lamp comes on, overlays go and vision shrinks to the dark distance.
            Player.Position = new Vector3(40, 0, 20);
            ToNight();
            rat.Position = new Vector3(40, 0, 45);
            Game.Do("run 0.5");
            // At night the global sun is zero, so the fill light is full, just as indoors.
            Assert.Equal(0, Lighting.CurrentGlobalSun);
            Assert.Equal(1, Lighting.MinLight.intensity);
            Assert.True(Env("StreetLamp").GetComponent<Light>().intensity > 0.9f);
            Assert.Equal(0, Lighting.LightingZoneTransitions.DarkMaterial.GetColor("_TintColor").a);
            Assert.Equal(0.1f, Env("SkyDome").GetComponent<Renderer>().material.color.b, 3);
            // The same 25-unit gap that was in sight by day is out of sight at night.
            Assert.False(Sees(rat));
        }

        [Fact]
        public void MusicFollowsMenuZonesThreatsBattleVictoryAndNight()
        {
            // Game.Start alone stays in the main menu, where the menu theme plays.
            Game.Start();
            Game.Do("run 1");
            Assert.Equal("MenuTheme", Clip);
            EnterWorld();
            Assert.Equal("VillageDay", Clip);
            // x = −38 lies outside the village, so the zone music changes to the wilderness clip.
            Player.Position = new Vector3(-38, 0, 0);
            Game.Do("run 3");
            Assert.Equal("WildernessDay", Clip);
            // Drawing a weapon raises the warning theme, and sheathing it drops back to the zone
            // clip.
            Game.Do("click DrawSword", "run 3");
            Assert.Equal("WarningTheme", Clip);
            Game.Do("click Sheathe", "run 3");
            Assert.Equal("WildernessDay", Clip);

            // The bandit at the camp fights the player for over 20 s; leaving it earns the victory clip once.
            Player.Position = new Vector3(50, 0, -30);
            // Twenty-four one-second runs keep the player in the fight past 20 s, and health is
            // reset to 100 after each run so the player survives.
            for (var i = 0; i < 24; i++)
            {
                Game.Do("run 1");
                Player.SetParameter(SpecificParameters.CurrentHealth, 100);
            }
            Assert.Equal("BattleTheme", Clip);
            // Leaving the camp after the fight plays the victory clip, which gives way to the zone
            // clip within the next 13 s.
            Player.Position = new Vector3(-38, 0, 0);
            Game.Do("run 3");
            Assert.Equal("VictoryTheme", Clip);
            Game.Do("run 13");
            Assert.Equal("WildernessDay", Clip);
            // Night swaps the wilderness clip for its night variant.
            ToNight();
            Assert.Equal("WildernessNight", Clip);
        }

        [Fact]
        public void CameraFramesTheDialogOrbitsWithTheStanceAndDives()
        {
            Game.Start();
            Game.Do("click StartGame");
            // Polls in 0.2 s steps, at most 50 times or 10 s, until the dialog has a unit to focus
            // on; the ?. covers the frames before a dialog controller exists.
            for (var i = 0; i < 50 && Logic.WorldController.DialogController?.CurrentFocusUnit == null; i++)
            {
                Game.Do("run 0.2");
            }
            var dialog = Logic.WorldController.DialogController;
            var camera = CameraController.I;
            var speaker = dialog.CurrentFocusUnit;
            // Dialog framing puts the camera one unit ahead of and one unit right of the speaker's
            // focus point, looking back at it within 5°, with a 60° field of view.
            Assert.True(Vector3.Distance(speaker.GetFocusPoint() + speaker.ForwardAxis + speaker.RightAxis, camera.Camera.transform.position) < 0.1f);
            Assert.True(Vector3.Angle(camera.Camera.transform.forward, speaker.GetFocusPoint() - camera.Camera.transform.position) < 5);
            Assert.Equal(60, camera.Camera.fieldOfView);
            // Answers until the dialog ends, at most 10 times.
            for (var i = 0; i < 10 && dialog.InProcess; i++)
            {
                Game.Do("click Answer", "run 1");
            }

            // Back in control the camera orbits the player: 5 frames of Mouse X turn it 50°, Mouse Y pitches to the limit.
            Game.Do("run 3", "axis Mouse X 1", "run 0.1", "axis Mouse X 0", "axis Mouse Y 1", "run 0.5", "axis Mouse Y 0", "run 2");
            var view = camera.Camera.transform;
            // Yaw of 50° from Mouse X, with the pitch held at −80° by the limit, within a tenth of
            // a degree.
            Assert.True(Quaternion.Angle(Quaternion.Euler(-80, 50, 0), view.rotation) < 0.1f);
            // Unarmed, the orbit uses a 70° field of view at about 1.53 from the focus point; the
            // drawn bow narrows it to 50° and pulls the camera in to about 0.66.
            Assert.Equal(70, camera.Camera.fieldOfView, 1);
            Assert.Equal(1.53f, Vector3.Distance(view.position, Player.GetFocusPoint()), 1);
            Game.Do("click DrawBow", "run 4");
            Assert.Equal(50, camera.Camera.fieldOfView, 1);
            Assert.Equal(0.66f, Vector3.Distance(view.position, Player.GetFocusPoint()), 1);
            // The sky dome is kept centred on the camera, and the camera's clear colour follows
            // the ambient sky.
            Assert.True(Vector3.Distance(Env("SkyDome").position, camera.transform.position) < 0.1f);
            Assert.Equal(RenderSettings.ambientSkyColor.b, camera.Camera.backgroundColor.b, 3);

            Assert.False(camera.CameraWaterPostProcess.enabled);
            // y = −4 puts the player below the sea surface: the underwater post effect turns on,
            // fog density becomes 0.3 and the sea renderer is hidden.
            Player.Position = new Vector3(-100, -4, 0);
            Game.Do("run 1");
            Assert.True(camera.UnderWater && camera.CameraWaterPostProcess.enabled);
            Assert.Equal(0.3f, RenderSettings.fogDensity);
            Assert.False(Env("Sea").GetComponent<Renderer>().enabled);
        }

        [Fact]
        public void ViewsShowWhatIsSeenWithAnimationGearHitsAndArrows()
        {
            EnterWorld();
            // Sorted config names of every live object view, so the comparison does not depend on
            // hierarchy order.
            string Views() => string.Join(",", Logic.WorldRoot.GetComponentsInChildren<ObjectView>().Select(x => x.VisibleObjectState.VisibleObjectConfig.name).OrderBy(x => x));
            Assert.Equal("Apple,Player,Sword,Villager", Views());
            var view = WorldViewer.I.TryGetView(Player);
            var animator = view.GetComponent<Animator>();
            // Returns the name of the socket holding the first weapon view whose name starts with
            // the prefix, for example OneHandSheath while the sword is sheathed.
            string Held(string weapon) => view.GetComponentsInChildren<WeaponView>().First(x => x.name.StartsWith(weapon)).transform.parent.name;
            Assert.True(view.transform.Find("Hips/Chest/ShirtModel").gameObject.activeSelf);
            Assert.False(view.transform.Find("Hips/Chest/BareChest").gameObject.activeSelf);
            Assert.Equal("OneHandSheath", Held("Sword"));
            // One second of forward input must carry the unit past z = 1, and the view must stay
            // within 0.5 of the unit's position.
            Game.Do("axis Vertical 1", "run 1");
            Assert.True(animator.GetFloat(AnimatorKeys.Forward) > 0.5f);
            Assert.True(view.transform.position.z > 1 && Vector3.Distance(view.transform.position, Player.Position) < 0.5f);
            // Drawing the sword moves it to the OneHand socket, fires the idle-to-melee trigger
            // and sets move state 1.
            Game.Do("axis Vertical 0", "click DrawSword", "run 1");
            Assert.Equal("OneHand", Held("Sword"));
            Assert.True(animator.GetTrigger(Animator.StringToHash("IdleToMeleeOneHand")));
            Assert.Equal(1, animator.GetFloat(AnimatorKeys.MoveState));

            // Far from the village its views go; an arrow shot at a rat sticks in it and the hit shows blood.
            Game.Do("click Sheathe", "run 1", "click DrawBow", "run 1", "axis Mouse Y -1", "run 0.02", "axis Mouse Y 0");
            // After the sheathe and a brief Mouse Y pitch, the drawn bow sits in its own socket
            // and the move state becomes 4.
            Assert.Equal("Bow", Held("Bow"));
            Assert.Equal(4, animator.GetFloat(AnimatorKeys.MoveState));
            Player.Position = new Vector3(40, 0, 30);
            var rat = Unit("Rat");
            Game.Do("run 1");
            // At (40, 0, 30) only the player and two rats remain in view; the village's apple,
            // sword and villager views are gone.
            Assert.Equal("Player,Rat,Rat", Views());
            Game.Do("click Shoot");
            // Holds the rat 4 units ahead for 50 steps of 0.02 s, one second in all, so the shot
            // arrow reaches it.
            for (var i = 0; i < 50; i++)
            {
                rat.Position = new Vector3(40, 0, 34);
                Game.Do("run 0.02");
            }
            Assert.True(animator.GetTrigger(Animator.StringToHash("SimpleAttackBow")));
            Assert.NotNull(WorldViewer.I.TryGetView(rat).GetComponentInChildren<ArrowView>());
            Assert.Contains(Logic.WorldRoot.GetComponentsInChildren<Transform>(), x => x.name.Contains("Blood"));
        }

        [Fact]
        public void EnvironmentGrowsAroundTheCameraAndMoves()
        {
            EnterWorld();
            var grass = new ParticleSystem.Particle[900];
            // All 900 grass particles lie at height 0.5, between x = −23 and x = 41 around the
            // start.
            Assert.Equal(900, Env("Grass").GetComponent<ParticleSystem>().GetParticles(grass));
            Assert.All(grass, x => Assert.True(x.position.y == 0.5f && x.position.x > -23 && x.position.x < 41));
            // Lists the active tufts with name, position and rotation, so equal strings mean the
            // same tufts were laid in the same places.
            string Tufts() => string.Join(";", Logic.WorldRoot.GetComponentsInChildren<Transform>()
                .Where(x => x.name.StartsWith("GrassTuft") && x.gameObject.activeInHierarchy).Select(x => x.name + x.position + x.rotation));
            var tufts = Tufts();
            Assert.Equal(8, tufts.Split(';').Length);
            // Skip(1) drops the Props node itself, which GetComponentsInChildren returns first.
            var props = Env("Props").GetComponentsInChildren<Transform>().Skip(1).Select(x => x.name + x.position);
            Assert.Equal(new[] { "Bush(Clone)(-10.00, 0.00, -5.00)", "Stone(Clone)(-6.00, 0.00, -1.00)" }, props);
            // The fence collider is a single quad: two triangles sharing the 0–2 edge.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, Env("Fence").GetComponent<MeshCollider>().sharedMesh.triangles);
            Assert.Equal("Birds", Env("Ambience").GetComponent<AudioSource>().clip.name);
            Assert.True(Env("Ambience").GetComponent<AudioSource>().isPlaying);
            // The blade rotation, the pond wave offset and the sea vertices are captured here so
            // the asserts after three seconds can show that each has moved.
            var blades = Env("Windmill/Blades").localRotation;
            var pond = Env("Pond").GetComponent<Renderer>().sharedMaterial;
            var offset = pond.GetVector("_WaveOffset");
            var waves = Env("Sea").GetComponent<MeshFilter>().mesh.vertices;

            Player.Position = new Vector3(45, 0, 0);
            Game.Do("run 3");
            // The sea follows the player in x and z and sits 2 units below the ground.
            Assert.True(Vector3.Distance(new Vector3(45, -2, 0), Env("Sea").position) < 0.01f);
            Assert.NotEqual(waves, Env("Sea").GetComponent<MeshFilter>().mesh.vertices);
            // Every sea vertex height must stay between 0 and 0.5.
            Assert.All(Env("Sea").GetComponent<MeshFilter>().mesh.vertices, x => Assert.InRange(x.y, 0, 0.5f));
            Assert.NotEqual(offset, pond.GetVector("_WaveOffset"));
            Assert.NotEqual(blades, Env("Windmill/Blades").localRotation);
            // At x = 45 no tufts are active; back at the origin the same eight return unchanged.
            Assert.Equal("", Tufts());
            Player.Position = Vector3.zero;
            Game.Do("run 3");
            Assert.Equal(tufts, Tufts());
            // The pooled grass goes with the world; the next world lays the same grass again
            Player.Position = new Vector3(45, 0, 0);
            // Leaves to the menu and starts a new world; the tufts at the origin must then match
            // the first world's tufts.
            Game.Do("run 3", "key Escape", "click ExitToMenu", "run 1", "click StartGame", "run 2");
            Player.Position = Vector3.zero;
            Game.Do("run 3");
            Assert.Equal(tufts, Tufts());
        }

        [Fact]
        public void TimeScaleIsTheSmallestLimit()
        {
            EnterWorld();
            // Saves the fixed step so the finally block can restore it whatever the asserts do.
            var fixedStep = Time.fixedDeltaTime;
            var slow = new TimeScaleLimit(0.5f);
            var fast = new TimeScaleLimit(3);
            try
            {
                TimeScaleManager.Add(slow);
                TimeScaleManager.Add(fast);
                // The smaller limit wins, 0.5 rather than 3, and the fixed step scales with it:
                // 0.03 × 0.5 = 0.015.
                Assert.Equal(0.5f, Time.timeScale);
                Assert.Equal(0.015f, Time.fixedDeltaTime, 5);
                var clock = Logic.GameState.World.CurrentTime;
                Game.Do("run 2");
                // Two seconds of run at scale 0.5 advance the world clock by about one.
                Assert.Equal(1, Logic.GameState.World.CurrentTime - clock, 1);
                // Changing a limit after it has been added takes effect at once.
                slow.MaxTimeScale = 0.25f;
                Assert.Equal(0.25f, Time.timeScale);
                TimeScaleManager.Remove(slow);
                // With only the 3× limit left the scale stays at 1, so a limit above 1 does not
                // speed the game up.
                Assert.Equal(1, Time.timeScale);
                TimeScaleManager.Remove(fast);
                Assert.Equal(1, Time.timeScale);
                Assert.Equal(0.03f, Time.fixedDeltaTime, 5);
            }
            finally
            {
                // Cleanup runs even when an assert fails, so neither limit nor the changed fixed
                // step leaks into later tests.
                TimeScaleManager.Remove(slow);
                TimeScaleManager.Remove(fast);
                Time.fixedDeltaTime = fixedStep;
            }
        }
    }
}
