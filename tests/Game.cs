using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Milelix.Rpg;
using Milelix.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Milelix.Tests
{
    /// <summary>
    /// Drives the game as a user does: the host's boot scene and player loop, fed typed commands.
    /// The engine stand-in is one static scene, so tests run one at a time and each starts afresh.
    /// </summary>
    public static class Game
    {
        /// <summary>Unloads what ran before and starts the game on a save folder (a new empty one by default).</summary>
        public static string Start(string data = null)
        {
            EngineHost.UnloadScene();
            UnityEngine.Random.InitState(1);
            // The hub's WorldController outlives a scene; as in a new process, its respawn checks start afresh.
            typeof(WorldController).GetField("_nextCheckRespawnTime", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(Logic.WorldController, 0d);
            data ??= Path.Combine(Path.GetTempPath(), "milelix-tests", Guid.NewGuid().ToString("N"));
            Program.Start(data);
            return data;
        }

        /// <summary>Runs typed commands and returns what they printed.</summary>
        public static string Do(params string[] commands)
        {
            var previous = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                foreach (var command in commands)
                {
                    Program.Execute(command);
                }
            }
            finally
            {
                Console.SetOut(previous);
            }
            return output.ToString();
        }

        /// <summary>What `show` prints: the active UI with its texts.</summary>
        public static string Screen() => Do("show");

        /// <summary>Starts the game and its world, past the Villager's auto-start dialog.</summary>
        public static string EnterWorld(string data = null)
        {
            data = Start(data);
            Do("click StartGame", "run 8");
            for (var i = 0; i < 10 && Logic.WorldController.DialogController.InProcess; i++)
            {
                Do("click Answer", "run 1");
            }
            return data;
        }

        public static UnitState Player => Logic.GameState.World.PlayerUnit;

        public static UnitState Unit(string name) => Logic.GameState.World.AllUnits.First(x => x.UnitConfig.name == name);
    }
}
