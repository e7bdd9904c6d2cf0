using System.Linq;
using Milelix.Rpg;
using UnityEngine;
using Xunit;
using static Milelix.Tests.Game;

namespace Milelix.Tests
{
    /// <summary>The rules the presentation jobs rest on.</summary>
    public class PresentationRulesTests
    {

        private static LightingArea Area(LightingAreaTypes type, Vector3 position, Vector3 scale, float yaw = 0)
        {
            var area = new GameObject("Area").AddComponent<LightingArea>();
            area.Type = type;
            area.transform.position = position;
            area.transform.localScale = scale;
            area.transform.rotation = Quaternion.Euler(0, yaw, 0);
            return area;
        }

        [Fact]
        public void LightingAreasContainTheirTurnedBoxAndTypesDecideTheLight()
        {
            EnterWorld();
            // A 4 m box turned 45°: corners reach further along the axes, sides less far along the diagonals; faces are outside.
            var turned = Area(LightingAreaTypes.OpenLightArea, new Vector3(10, 0, 0), Vector3.one * 4, 45);
            Assert.True(turned.Contain(new Vector3(12.5f, 0, 0)));
            Assert.False(turned.Contain(new Vector3(11.9f, 0, 1.9f)));
            Assert.True(turned.Contain(new Vector3(10, 1.9f, 0)));
            Assert.False(turned.Contain(new Vector3(10, 2, 0)));

            var lighting = LightingController.I;
            lighting.Areas = new[]
            {
                turned, Area(LightingAreaTypes.ClosedLightArea, new Vector3(30, 0, 0), Vector3.one * 4),
                Area(LightingAreaTypes.ClosedDarkArea, new Vector3(50, 0, 0), Vector3.one * 4),
                Area(LightingAreaTypes.OpenDarkArea, new Vector3(10, 0, 0), Vector3.one * 40)
            };
            bool[] Lit() => new[] { 10, 30, 50, -50 }.Select(x => lighting.IsIlluminated(new Vector3(x, 0, 0))).ToArray();
            Assert.Equal(new[] { true, true, false, true }, Lit());
            // Closed areas shut the sun out of the view, open ones let it in.
            Player.Position = new Vector3(30, 0, 1);
            Game.Do("run 2");
            Assert.Equal(LightingAreaTypes.ClosedLightArea, lighting.CurrentArea);
            Assert.Equal(0, lighting.Sun.intensity);
            Player.Position = new Vector3(10, 0, 1);
            Game.Do("run 2");
            Assert.Equal(LightingAreaTypes.OpenLightArea, lighting.CurrentArea);
            Assert.Equal(lighting.CurrentGlobalSun, lighting.Sun.intensity);
            Assert.True(lighting.Sun.intensity > 0);

            Logic.GameState.World.CurrentTime += 1800 - Logic.GameState.World.CurrentTime % 1800;
            Game.Do("run 1");
            Assert.Equal(new[] { true, true, false, false }, Lit());
        }

        [Fact]
        public void BattleMusicHoldsSixSecondsAndOnlyALongBattleEndsInVictory()
        {
            Game.Start();
            var music = Logic.Soundtrack;
            var far = new Vector3(-38, 0, 0);
            string Clip() => music.GetComponent<AudioSource>().clip.name;

            // A 12 s battle: the first quiet request only marks its end, fighting again cancels that, and 6 quiet seconds end it.
            music.SetMode(SoundtrackMode.Battle);
            Game.Do("run 10");
            Assert.Equal("BattleTheme", Clip());
            music.SetMode(SoundtrackMode.Zone, far);
            Game.Do("run 1");
            music.SetMode(SoundtrackMode.Battle);
            music.SetMode(SoundtrackMode.Zone, far);
            Game.Do("run 5.5");
            music.SetMode(SoundtrackMode.Zone, far);
            Game.Do("run 2");
            Assert.Equal("BattleTheme", Clip());
            music.SetMode(SoundtrackMode.Zone, far);
            Game.Do("run 2");
            Assert.Equal("WildernessDay", Clip());

            // A 21 s battle ends in the 10 s victory clip, played once and not interrupted.
            music.SetMode(SoundtrackMode.Battle);
            Game.Do("run 21");
            music.SetMode(SoundtrackMode.Zone, far);
            Game.Do("run 2");
            Assert.Equal("VictoryTheme", Clip());
            music.SetMode(SoundtrackMode.Battle);
            music.SetMode(SoundtrackMode.Zone, far);
            Game.Do("run 8");
            Assert.Equal("VictoryTheme", Clip());
            Game.Do("run 2");
            music.SetMode(SoundtrackMode.Zone, far);
            Game.Do("run 2");
            Assert.Equal("WildernessDay", Clip());
            Assert.True(music.GetComponent<AudioSource>().isPlaying);

            // A warning called off while the zone music still fades out leaves that music playing, at full volume.
            music.SetMode(SoundtrackMode.Warning);
            Game.Do("run 0.3");
            music.SetMode(SoundtrackMode.Zone, far);
            Game.Do("run 2");
            Assert.Equal(("WildernessDay", 1f), (Clip(), music.GetComponent<AudioSource>().volume));
        }

        [Fact]
        public void WaterWavesWithinItsAmplitudeAndRiversFlowDownhill()
        {
            EnterWorld();
            var water = WaterConfig.I;
            var surface = water.GetSeeSurfacePoint(new Vector3(-100, 0, 7));
            Assert.InRange(surface.y, -2, -1.5f);
            Logic.GameState.World.CurrentTime += 1;
            Assert.NotEqual(surface.y, water.GetSeeSurfacePoint(new Vector3(-100, 0, 7)).y);
            Assert.True(water.CheckPointInWater(new Vector3(-100, -3, 0), out _, out var still));
            Assert.Equal(Vector3.zero, still);
            Assert.False(water.CheckPointInWater(new Vector3(0, 0.5f, 0), out _, out _));

            // An exclude area's water lies flat at its floor, whatever the height asked.
            var flat = new GameObject("Flat").AddComponent<WaterConfig>();
            flat.ExcludeAreas = new[] { new Bounds(new Vector3(10, 0, 10), new Vector3(4, 2, 4)) };
            Assert.Equal(new Vector3(11, -1, 9), flat.GetSeeSurfacePoint(new Vector3(11, 5, 9)));
            Assert.InRange(flat.GetSeeSurfacePoint(new Vector3(13, 5, 9)).y, 100, 102);

            // The river strip drops 0.6 m over 60 m: in it, the current runs downhill at the minimum speed.
            Assert.True(water.CheckPointInWater(new Vector3(0, 1.5f, -16), out var river, out var flow));
            Assert.Equal(1.7f, river.y, 3);
            Assert.Equal(0.5f, flow.x, 3);
            Assert.Equal(0, flow.z, 3);
            // A steep strip is capped at the maximum speed, a level one has none.
            var steep = new GameObject("Steep") { layer = 4 };
            steep.AddComponent<MeshCollider>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(100, 10, 0), new Vector3(100, 10, 10), new Vector3(110, 0, 10), new Vector3(110, 0, 0) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 }
            };
            var level = new GameObject("Level") { layer = 4 };
            level.AddComponent<MeshCollider>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(120, 1, 0), new Vector3(120, 1, 10), new Vector3(130, 1, 10), new Vector3(130, 1, 0) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 }
            };
            water.CheckPointInWater(new Vector3(105, 4, 5), out _, out flow);
            Assert.Equal(5, flow.magnitude, 3);
            Assert.True(flow.x > 0);
            Assert.True(water.CheckPointInWater(new Vector3(125, 0.5f, 5), out _, out flow));
            Assert.Equal(Vector3.zero, flow);
        }

        [Fact]
        public void DZRandomReplaysItsSequence()
        {
            float[] Draw(DZRandom random) => Enumerable.Range(0, 30).Select(_ => random.Range(0, 3) * 10 + random.Value).ToArray();
            var seven = new DZRandom(new RandomConfig { Seed = 7 });
            var first = Draw(seven);
            Assert.Equal(new[] { 0, 1, 2 }, first.Select(x => (int)x / 10).Distinct().OrderBy(x => x));
            seven.Reset();
            Assert.Equal(first, Draw(seven));
            Assert.Equal(first, Draw(new DZRandom(new RandomConfig { Seed = 7 })));
            Assert.NotEqual(first, Draw(new DZRandom(new RandomConfig { Seed = 8 })));
            Assert.Equal(Draw(new DZRandom(null)), Draw(new DZRandom(new RandomConfig())));
        }

        [Fact]
        public void GrassShiftsOnlyTheZonesThatComeIntoView()
        {
            EnterWorld();
            var system = Logic.WorldRoot.Find("Environment/Grass").GetComponent<ParticleSystem>();
            var before = new ParticleSystem.Particle[900];
            system.GetParticles(before);
            // Moves the camera at once to the zone around (x, z) and counts the grass that stayed where it was.
            int Kept(float x, float z)
            {
                Player.Position = new Vector3(x, 0, z);
                CameraController.I.Init(WorldViewer.I.TryGetView(Player));
                Game.Do("run 3");
                var after = new ParticleSystem.Particle[900];
                system.GetParticles(after);
                var kept = Enumerable.Range(0, 900).Count(i => after[i].position == before[i].position);
                before = after;
                return kept;
            }

            // Zone -1 lies west of the origin: a side step renews one column, a longer jump all nine,
            // a diagonal step five zones, each with one zone's worth of grass.
            Assert.Equal(600, Kept(-10, 0));
            Assert.Equal(0, Kept(30, 0));
            Assert.All(before, x => Assert.InRange(x.position.x, -2, 62));
            Assert.Equal(600, Kept(30, 30));
            Assert.Equal(400, Kept(50, 50));
            var zones = before.GroupBy(x => (Mathf.FloorToInt(x.position.x / 20), Mathf.FloorToInt(x.position.z / 20)));
            Assert.All(zones.Where(x => x.Key.Item1 is >= 1 and <= 3 && x.Key.Item2 is >= 1 and <= 3), x => Assert.InRange(x.Count(), 80, 120));
            Assert.Equal(600, Kept(30, 50));
        }
    }
}
