/*
 * Static hub holding the game's global services and state, plus the load, save, UI and world setup
 * steps. InitUserState must run before anything reads GameState or GameDB. It reads the save file,
 * decompresses and deserializes it, and falls back to a fresh state when the file is absent, empty
 * or fails to load. SaveUserState reverses this with the same serializer settings. StartNewWorld
 * needs UI from InitUI and GameState from InitUserState, while DisposeCurrentWorld tears the world
 * down and makes sure a town view exists.
 */
using UnityEngine;


namespace Milelix.Rpg
{
    public static class Logic
    {
        private const string GameStateKey = "GameStateKey";
        
        public static UI UI { get; private set; }
        public static SoundtrackController Soundtrack { get; private set; }
        public static UserInput UserInput { get; private set; }
        public static WorldGameObject CurrentWorldGameObject { get; private set; }
        public static TownView CurrentTownView { get; private set; }
        /// <summary>
        /// Reading this before StartNewWorld has instantiated a world dereferences a null world
        /// object.
        /// </summary>
        public static Transform WorldRoot => CurrentWorldGameObject.transform;
        public static Shop Shop { get; private set; }
        public static GameState GameState { get; private set; }

        public static GameDB GameDB { get; private set; }
        
                
        /// <summary>
        /// These helpers are created once at type initialization and never reassigned, unlike the
        /// properties above, which the Init and Start methods set.
        /// </summary>
        public static ObjectViewFactory ObjectViewFactory { get;  } = new ObjectViewFactory();
        public static WorldController WorldController { get; } = new WorldController();
        public static PhysicHelper PhysicHelper { get; } = new PhysicHelper();
        public static VisionHelper VisionHelper { get; } = new VisionHelper();
        
        /// <summary>
        /// Unity's persistentDataPath is the per-application writable folder that persists between
        /// runs.
        /// </summary>
        private static string SaveFilePath => Application.persistentDataPath + "/saveFile.data";
        
        public static void InitUserState()
        {
            GameDB = new GameDB();
            var json = string.Empty;
            Debug.Log("Load: " + SaveFilePath);
            if (System.IO.File.Exists(SaveFilePath))
            {
                var saveStreamReader = new System.IO.StreamReader(SaveFilePath);
                json = saveStreamReader.ReadToEnd();
                saveStreamReader.Close();
            }

            // A missing file and an empty file both lead to a brand-new GameState.
            if (string.IsNullOrEmpty(json))
            {
                GameState = GameState.Create();
            }
            else
            {
                try
                {
                    // The file holds the compressed text that SaveUserState writes, so it must be
                    // decompressed before the JSON is parsed.
                    var decompressedJson = StringCompressor.DecompressString(json);

                    Debug.Log("load -> " + decompressedJson);
                    
                    GameState = Newtonsoft.Json.JsonConvert.DeserializeObject<GameState>(decompressedJson, _jsonSerializerSettings);
                    // OnAfterDeserialize is called only on states loaded from JSON, never on ones
                    // made by GameState.Create.
                    GameState.OnAfterDeserialize();
                }
                catch (System.Exception e)
                {
                    // Any failure in decompression, parsing or the post-load hook discards the
                    // saved data and starts a new state. The file itself is left until the next
                    // save overwrites it.
                    GameState = GameState.Create();
                    Debug.LogError(e);
                }
            }

            var userStateController = new GameObject("UserStateController");
            // Every branch above assigns GameState before this controller object is created.
            userStateController.AddComponent<UserStateController>();
        }


        /// <summary>
        /// Loading and saving share these settings. Null values are omitted when writing, and
        /// non-public default constructors may be used when reading.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings _jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings()
        {
            DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc,
            NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore,
            ConstructorHandling=Newtonsoft.Json.ConstructorHandling.AllowNonPublicDefaultConstructor
        };


        public static void SaveUserState()
        {
            // Pairs with OnAfterDeserialize on load and is called before the state is turned into
            // JSON.
            GameState.OnBeforeSerialize();
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(GameState, _jsonSerializerSettings);
            Debug.Log("save -> " + json);
            
            var compressedJson = StringCompressor.CompressString(json);
            Debug.Log($"saveSize -> {compressedJson.Length}");
            
            // StreamWriter replaces any existing content of the save file.
            var saveStreamWriter = new System.IO.StreamWriter(SaveFilePath);
            saveStreamWriter.Write(compressedJson);
            saveStreamWriter.Close();
        }

        public static void InitUI()
        {
            Shop = new Shop();
            // The shop is created and initialized before the UI prefab is instantiated.
            Shop.Init();

            UI = GameObject.Instantiate(PrefabsRoster.I.UI);
            UserInput = UI.gameObject.AddComponent<UserInput>();
            // Mobile mode is switched on only for Android and iPhone players.
            UserInput.MobileMode = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
            UIScreenManager.I.Show(UIScreenPrefabs.I.MainMenu);
        }

        public static void InitAudio()
        {
            Soundtrack = UIScreenManager.I.gameObject.AddComponent<SoundtrackController>();
        }

        /// <summary>
        /// Because the method is async void, callers cannot await its completion. Each awaited
        /// ShowLoading call comes before one setup stage and labels it with the localized loading
        /// text plus a stage tag.
        /// </summary>
        public static async void StartNewWorld(WorldGameObject worldGameObjectPrefab)
        {
            var loading = "loading".Localize();
            await UI.UIScreenManager.ShowLoading(loading + "[instantiate world]");
            // Any town view held is disposed before the world prefab is instantiated.
            if (CurrentTownView!=null)
                CurrentTownView.Dispose();

            CurrentWorldGameObject = GameObject.Instantiate(worldGameObjectPrefab);
            await UI.UIScreenManager.ShowLoading(loading + "[generate navigation]");
            // Navigation is generated before climbing data is initialized with the world bounds.
            CurrentWorldGameObject.NavigationConfig.Generate();
            CurrentWorldGameObject.NavigationConfig.Climbing.Init(CurrentWorldGameObject.Bounds);
            await UI.UIScreenManager.ShowLoading(loading + "[spawn objects]");
            // Only a state without a world gets a new world and the initial spawn. A world
            // restored from a save is reused, and the initial spawn is skipped.
            if (GameState.World == null)
            {
                GameState.World = CurrentWorldGameObject.CreateNewWorld();
                //вначале мира вместе с игроком спавнятся все юниты
                CurrentWorldGameObject.InitialSpawn();
            }
            await UI.UIScreenManager.ShowLoading(loading + "[starting world]");
            // The controller gets the world bounds before the world starts running, and the view
            // components are added after that.
            WorldController.Init(CurrentWorldGameObject.Bounds);
            CurrentWorldGameObject.Run();

            CurrentWorldGameObject.gameObject.AddComponent<WorldViewer>();
            CurrentWorldGameObject.gameObject.AddComponent<ArrowsView>();
            CurrentWorldGameObject.gameObject.AddComponent<WorldUIController>();
            
            CurrentWorldGameObject.gameObject.AddComponent<SoundtrackWorld>();
            
            UIScreenManager.I.Show(UIScreenPrefabs.I.PlayerController);
        }

        public static void DisposeCurrentWorld()
        {
            // The world object and the controller are disposed only when a world object exists.
            if (CurrentWorldGameObject != null)
            {
                CurrentWorldGameObject.Dispose();
                WorldController.Dispose();
            }
            
            // A town view is instantiated from the player town settings only when none is held.
            if (CurrentTownView == null)
            {
                CurrentTownView = GameObject.Instantiate(GameplaySettings.I.PlayerTown.TownView);
            }
        }
    }
}
