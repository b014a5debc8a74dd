/*
 * Sets up a BepInEx plugin that adds slot-machine and wheel gambling to the game. Awake stores the
 * singleton, binds all config entries and applies Harmony patches. It then loads one asset bundle
 * embedded in the assembly, pulls prefabs and audio clips out of it, and registers the prefabs
 * with REPOLib's NetworkPrefabs. The loaded assets, config entries, prize list and death lines
 * stay as fields on the single Instance for other code to read. The bundle must load before any
 * Load call or module scan, because both return nothing until HasLoadedABundle is set.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using REPOLib.Modules;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace REPOGambling
{
    /// <summary>
    /// The GUID here is also the Harmony instance ID used by Patch. The hard dependency makes
    /// BepInEx load REPOLib first, so NetworkPrefabs is available in Awake.
    /// </summary>
    [BepInPlugin("ObvaLia.REPOGambling", "REPOGambling", "1.8.0")]
    [BepInDependency("REPOLib", BepInDependency.DependencyFlags.HardDependency)]
    public class REPOGambling : BaseUnityPlugin
    {
        /// <summary>
        /// Static access goes through Instance, so calling Logger before Awake assigns Instance
        /// throws a NullReferenceException. SetupConfig relies on Awake having set Instance first.
        /// </summary>
        internal static new ManualLogSource Logger { get => Instance._logger; }
        private ManualLogSource _logger => base.Logger;

        /// <summary>
        /// Assigned in Awake; the null! initializer only silences nullable warnings until then.
        /// </summary>
        internal static REPOGambling Instance { get; private set; } = null!;

        internal Harmony? Harmony { get; set; }

        /// <summary>
        /// Both machine prefabs stay null if the bundle or the named asset fails to load, and Awake
        /// then skips registering them.
        /// </summary>
        public GameObject? slotMachinePrefab;
        public GameObject? wheelMachinePrefab;
        public AssetBundle bundle = null;
        public bool HasLoadedABundle = false;
        public string error = "";
        public GameObject[] roomModulePrefab;
        public AudioClip spinSound;
        public AudioClip spinSong;
        public AudioClip wheelSong;
        public AudioClip winSound;
        public AudioClip lossSound;
        public AudioClip songSound;
        public AudioClip clickSound;
        public AudioClip deathSound;
        public AudioClip jackpotSound;
        public AudioClip cheaterSound;
        public int slotBet = 2; // default value
        /// <summary>
        /// Filled by AddPrizeEntry in the order of the calls in SetupConfig. Each entry holds a
        /// display name, an angle and the weight read from config at startup.
        /// </summary>
        public List<PrizeEntry> prizeEntries = new List<PrizeEntry>();
        public List<string> deathLines = new List<string>();
        /// <summary>
        /// Must be bound before BuildDeathLines runs, because that method reads its value.
        /// </summary>
        private ConfigEntry<string> userDeathLinesEntry;
        public ConfigEntry<int> wheelSpinCost;
        public ConfigEntry<int> maxSlotCost;
        public ConfigEntry<int> slotRewardTwoMatchMultiplier;
        public ConfigEntry<int> slotRewardCloveMatchMultiplier;
        public ConfigEntry<int> slotRewardBerryMatchMultiplier;
        public ConfigEntry<int> slotRewardSpadeMatchMultiplier;
        public ConfigEntry<int> slotRewardCherryMatchMultiplier;
        public ConfigEntry<int> slotRewardAny7Multiplier;
        public ConfigEntry<int> slotRewardJackpotMultiplier;
        public ConfigEntry<int> wheelJackpotMultiplier;
        /// <summary>
        /// Bound last in SetupConfig, after the force-win check.
        /// </summary>
        public ConfigEntry<float> roomSpawnChance;
        public ConfigEntry<float> slotForceWinChance;
        /// <summary>
        /// Defaults to -1; the config description maps 0 to 4 to slot symbols.
        /// </summary>
        public ConfigEntry<int> devForceSlotResult;
        public Transform? cachedWheelRotator;
        public ConfigEntry<float> slotForceLossChance;
        public ConfigEntry<SlotForceWinType> slotForceWinType;
        public ConfigEntry<string> devForcePrize;


        private new ConfigFile Config => base.Config;
        private void Awake()
        {
            // Must come first, because the static Logger and anything reading Instance resolve
            // through this assignment.
            Instance = this;

            SetupConfig();

            // Detach from any parent
            gameObject.transform.parent = null;
            // Detaching to the scene root and setting HideAndDontSave keeps the plugin object out
            // of the hierarchy view and out of saved scenes.
            gameObject.hideFlags = HideFlags.HideAndDontSave;

            // Patches are applied before any assets load, so they are active even if the bundle
            // fails to load.
            Patch();

            // List all embedded resources in DLL
            foreach (var res in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                // Logs every manifest resource name, which shows the exact name LoadBundle needs
                // when the requested name does not match.
                Logger.LogInfo("Embedded resource: " + res);
            }

            // Load asset bundle from embedded resources
            LoadBundle("REPOGambling.gamblingbundle");

            // Registers the shop module prefabs
            foreach (var prefab in LoadModulePrefabsFromBundle())
            {
                Logger.LogInfo($"Registering {prefab.name}");
                // Each module is registered under "Level/Shop/Modules/" plus its asset name. If
                // the bundle failed to load, the list is empty and nothing is registered.
                NetworkPrefabs.RegisterNetworkPrefab("Level/Shop/Modules/" + prefab.name, prefab);
            }
            roomModulePrefab = new GameObject[3]; // 0 == Main Gambling Room, 1 == Slot Solo Module, 2 == Wheel Solo Module
            // Any of these three slots is null when the bundle is not loaded or the name does not
            // resolve, since Load returns null in both cases.
            roomModulePrefab[0] = Load<GameObject>("Module - Shop - DE - Gambling Room.prefab");
            roomModulePrefab[1] = Load<GameObject>("Module - Shop - DE - Solo Slot.prefab");
            roomModulePrefab[2] = Load<GameObject>("Module - Shop - DE - Solo Wheel.prefab");


            //Load sounds from bundle
            lossSound = Load<AudioClip>("Loss.wav");
            // Clip results are not checked, so a clip that fails to load stays null, and GetClip
            // later returns that null.
            winSound = Load<AudioClip>("Win.wav");
            spinSound = Load<AudioClip>("Spin.wav");
            spinSong = Load<AudioClip>("Machine Song Loop.wav");
            clickSound = Load<AudioClip>("Wheel Click.wav");
            wheelSong = Load<AudioClip>("Wheel Song.wav");
            deathSound = Load<AudioClip>("Death Error.wav");
            jackpotSound = Load<AudioClip>("Jackpot Reward.wav");
            cheaterSound = Load<AudioClip>("Cheater Sound.wav");
            // Unlike the clips, the two machine prefabs are checked: only a non-null prefab is
            // passed to RegisterNetworkPrefab.
            slotMachinePrefab = Load<GameObject>("Assets/My Mods/slot-machine/slot Machine.prefab");

            if (slotMachinePrefab != null)
            {
                NetworkPrefabs.RegisterNetworkPrefab(slotMachinePrefab);

            }
            else
            {
                // A missing slot prefab is logged as an error, while a missing wheel prefab is
                // only a warning. In both cases Awake carries on.
                Logger.LogError("[REPOGambling] Failed to load 'slot machine.prefab'!");
            }

           
            wheelMachinePrefab = Load<GameObject>("Assets/My Mods/Wheel Machine.prefab");
            if (wheelMachinePrefab != null)
            {
                NetworkPrefabs.RegisterNetworkPrefab(wheelMachinePrefab);
            }
            else
            {
                Logger.LogWarning("[REPOGambling] Wheel prefab not found or not used — skipping.");
            }

            // Reached even if the bundle or prefabs failed. The reason for a bundle failure is
            // kept only in error, not logged.
            Logger.LogInfo($"{Info.Metadata.GUID} v{Info.Metadata.Version} has loaded!");

        }

        // Helper method to get all shop module prefabs from the loaded bundle
        public List<GameObject> LoadModulePrefabsFromBundle()
        {
            // Scans every asset name in the bundle and loads, as a GameObject, each one whose
            // lowercased name contains "module - shop - de". Matching names that do not load are
            // skipped without a log entry. Example: a bundle holding three module prefabs plus
            // sounds yields a list of three.
            List<GameObject> loadedPrefabs = new List<GameObject>();

            // Returns an empty list rather than null, so the foreach in Awake registers nothing.
            if (bundle == null)
            {
                Logger.LogError("[REPOGambling] AssetBundle is null! Make sure it's loaded before calling this method.");
                return loadedPrefabs;
            }

            // Get all asset names in the bundle
            string[] assetNames = bundle.GetAllAssetNames();

            // Iterate through each asset name
            foreach (string assetName in assetNames)
            {
                // Check if the asset name contains "module - shop - de"
                if (assetName.ToLower().Contains("module - shop - de"))
                {
                    // Load the prefab using the existing Load method
                    GameObject prefab = Load<GameObject>(assetName);

                    if (prefab != null)
                    {
                        loadedPrefabs.Add(prefab);
                        Logger.LogInfo($"[REPOGambling] Loaded module prefab: {assetName}");
                    }
                }
            }

            return loadedPrefabs;
        }

        /// <summary>
        /// Binds every config entry in a fixed order: prize weights, then wheel, slot and developer
        /// settings. It builds the death lines last, because that step needs userDeathLinesEntry
        /// already bound.
        /// </summary>
        private void SetupConfig()
        {
            // --- Prize System Configuration ---
            AddPrizeEntry("Upgrade1", "Upgrade", 0f, 0.05f);
            // The ten angles run from 0 to 320, mostly 35 apart, with one 40 gap between
            // Bankruptcy at 140 and Upgrade2 at 180.
            AddPrizeEntry("Mystery1", "Mystery Prize", 35f, 0.12f);
            AddPrizeEntry("Jackpot1", "Jackpot", 70f, 0.05f);
            AddPrizeEntry("Lose1", "Lose", 105f, 0.20f);
            AddPrizeEntry("Bankruptcy", "Bankruptcy", 140f, 0.05f);
            AddPrizeEntry("Upgrade2", "Upgrade", 180f, 0.05f);
            AddPrizeEntry("Mystery2", "Mystery Prize", 215f, 0.12f);
            AddPrizeEntry("Jackpot2", "Jackpot", 250f, 0.05f);
            AddPrizeEntry("Lose2", "Lose", 285f, 0.20f);
            // The default weights sum to 1.00: five entries at 0.05, two at 0.12, two at 0.20 and
            // Death at 0.11. So the two Lose slots together hold 0.40 of the total.
            AddPrizeEntry("Death", "Death", 320f, 0.11f);

            // Wheel Config

            userDeathLinesEntry = Config.Bind(
            "Customization",
            "CustomDeathLines",
            "",
            "Comma-separated list of additional death lines players can add (e.g., 'Noooo!, Goodbye cruel world!, This sucks!')"
            );

            // AcceptableValueRange makes BepInEx clamp an out-of-range wheel price into 1 to 10.
            // The other ranged entries below are clamped the same way.
            wheelSpinCost = Config.Bind(
                "Customization",
                "CustomWheelPrice",
                1,
                new ConfigDescription(
                    "Price of the wheel per spin.",
                    new AcceptableValueRange<int>(1, 10)
                )
            );

            // The max slot bet is clamped into 3 to 50.
            maxSlotCost = Config.Bind(
                "Customization",
                "CustomMaxSlotBet",
                10,
                new ConfigDescription(
                    "Max bet that can be placed on any slot machine.",
                    new AcceptableValueRange<int>(3, 50)
                )
            );


           
            // Default payout multipliers
            slotRewardTwoMatchMultiplier = Config.Bind(
                    "SlotPayouts",
                    "TwoMatchMultiplier",
                    1, // Default value
                    new ConfigDescription(
                        "Reward multiplier for getting two matching symbols (x bet amount)",
                        new AcceptableValueRange<int>(1, 50) // Min 1x, Max 50x-
            ));
            slotRewardCherryMatchMultiplier = Config.Bind(
                    "SlotPayouts",
                    "CherryMatchMultiplier",
                    2, // Default value
                    new ConfigDescription(
                        "Reward multiplier for getting three matching cherry (three cherry, x bet amount)",
                        new AcceptableValueRange<int>(1, 50) // Min 1x, Max 50x
            ));
            slotRewardBerryMatchMultiplier = Config.Bind(
                    "SlotPayouts",
                    "BerryMatchMultiplier",
                    2, // Default value
                    new ConfigDescription(
                        "Reward multiplier for getting three matching berry (three berry, x bet amount)",
                        new AcceptableValueRange<int>(1, 50) // Min 1x, Max 50x
            ));
            slotRewardSpadeMatchMultiplier = Config.Bind(
                    "SlotPayouts",
                    "SpadeMatchMultiplier",
                    2, // Default value
                    new ConfigDescription(
                        "Reward multiplier for getting three matching spade (three spade, x bet amount)",
                        new AcceptableValueRange<int>(1, 50) // Min 1x, Max 50x
            ));
            slotRewardCloveMatchMultiplier = Config.Bind(
                    "SlotPayouts",
                    "CloveMatchMultiplier",
                    2, // Default value
                    new ConfigDescription(
                        "Reward multiplier for getting three matching cloves (three cloves, x bet amount)",
                        new AcceptableValueRange<int>(1, 50) // Min 1x, Max 50x-
            ));
            slotRewardAny7Multiplier = Config.Bind(
                    "SlotPayouts",
                    "Any7Multiplier",
                    2, // Default value
                    new ConfigDescription(
                        "Reward multiplier for getting any 7 symbol (x bet amount)",
                        new AcceptableValueRange<int>(1, 50) // Min 1x, Max 50x-
            ));
            slotRewardJackpotMultiplier = Config.Bind(
                    "SlotPayouts",
                    "JackpotMultiplier",
                    7, // Default value
                    new ConfigDescription(
                        "Reward multiplier for hitting the jackpot (three 7s, x bet amount)",
                        new AcceptableValueRange<int>(1, 50) // Min 1x, Max 50x
            ));
            // Unlike the slot multipliers, this entry has no AcceptableValueRange, so any int,
            // including zero or a negative, is kept as stored.
            wheelJackpotMultiplier = Config.Bind(
             "WheelAdjustments",
             "JackpotWheelMultiplier",
             6, // Default value
             new ConfigDescription(
                 "Reward multiplier for hitting the jackpot on the wheel. (If wheel spins are less than 2 total, this number is used minus current spin count)"
             ));
             // Default value of 0.10 = 10% chance

            slotForceWinChance = Config.Bind(
                "Customization",
                "ForceSlotWinChance",
                0.1f,
                new ConfigDescription(
                    "Chance the slot machine will force a win.",
                    new AcceptableValueRange<float>(0f, 1f) // Constrains the value between 0% and 100%
                ));
            slotForceLossChance = Config.Bind(
                "Customization",
                "ForceSlotLossChance",
                0.15f,
                new ConfigDescription(
                    "Chance the slot machine will force a guaranteed loss.",
                    new AcceptableValueRange<float>(0f, 1f) // Constrains the value between 0% and 100%
                ));

            // Bound with a plain string description, so no range is attached; BepInEx only parses
            // the value as a SlotForceWinType.
            slotForceWinType = Config.Bind(
             "Customization",
             "ForceSlotWinType",
             SlotForceWinType.Any,
             "Controls which type of win is forced when ForceSlotWinChance succeeds.");

            // Empty by default, which its description treats as disabled. The value is not checked
            // here against the prize names.
            devForcePrize = Config.Bind(
                "Developer",
                "ForcePrize",
                "",
                "If set to a valid prize name (e.g., 'Jackpot', 'Death'), this will override random prize selection for debugging. Leave empty to disable.");
            devForceSlotResult = Config.Bind(
            "Developer",
            "ForceSlotResult",
            -1,
            "Force slot result index for debugging. Advance use only! -1 = random, 0 = Strawberry, 1 = Spade, 2 = Clove, 3 = 7, 4 = Cherry."
            );

            // The range allows exactly 1.0, so this catches that case and writes 0.07 back into
            // the entry. Any value below 1 is untouched: 1.0 becomes 0.07, while 0.99 stays.
            if (slotForceWinChance.Value >= 1f)
            {
                Logger.LogWarning("[REPOGambling] ForceSlotWinChance was set to 100%. Reverting to default (0.07).");
                Logger.LogWarning("[REPOGambling] Please restart your game for correct probability configuration!");
                slotForceWinChance.Value = 0.07f; // Cap or revert it
            }

            // The lower bound of 0.01 keeps the room chance from being set to zero through the
            // range.
            roomSpawnChance = Config.Bind(
               "Customization",
               "RoomSpawnChance",
               1.0f,
               new ConfigDescription(
                   "Chance the gambling room will spawn in the Shop. Ex 1.0f = 100%",
                   new AcceptableValueRange<float>(0.01f, 1f) // Constrains the value between 1% and 100%
               ));

            BuildDeathLines();
        }

        /// <summary>
        /// Rebuilds deathLines from scratch on each call: the built-in list first, then any user
        /// lines. Lines that appear in both are kept twice.
        /// </summary>
        private void BuildDeathLines()
        {
            // Builtin default death lines
            deathLines = new List<string>
            {
                "Welp, that's my exit", "Was nice knowing ya!", "I regret everything!", "I regret nothing!", "Death... again?", "AAAAAAAAH", "Alexa, play Despacito!", "I feel funny..", "I spun... and I lost..", "All I got was this lousy death..",
                "NorriLix was here", "Should've stayed in the truck", "Fuck you", "in a moment, it could all go", "is this tax deductible?", "WAIT.. LET ME TELL YOU SOMETHING!",
                "I should’ve bet on red", "I shouldn't have ate that", "I don't feel so good..", "This machine is rigged", "Guess I'm not allowed to win..", "Sorry",
                "Bitch", "Grab my arc power cells", "ERROR ERROR ERROR ERROR", "Power Mode Error: Super Charged", "Spend the rest of our money on the wheel", "3..........2..........1",
                "S S S S S S S S S S S S S", "This is how I really go out?", "Shoutout hats", "X BOX turn off!", "I’m done gambling"
            };
            // Add user-defined lines from config (if any)
            if (!string.IsNullOrWhiteSpace(userDeathLinesEntry.Value))
            {
                // Example: "Noooo!, , Goodbye " splits into three pieces, which trim to "Noooo!",
                // "" and "Goodbye". The empty one is dropped, so two lines are added.
                var userLines = userDeathLinesEntry.Value
                    .Split(',')
                    .Select(s => s.Trim())
                    .Where(s => !string.IsNullOrEmpty(s));

                deathLines.AddRange(userLines);
            }
        }

        //Wheel Prizes Config Builder

        private void AddPrizeEntry(string id, string name, float angle, float defaultWeight)
        {
            // Binds one weight under the WheelPrizes section, keyed by id. The two Upgrade slots
            // therefore get separate keys, Upgrade1 and Upgrade2, even though they share a display
            // name.
            ConfigEntry<float> weightEntry = Config.Bind(
                "WheelPrizes",        // Section
                id,                    // Key
                defaultWeight,         // Default value
                $"Chance weight for prize '{name}' (higher = more likely)"
            );

            // Only the weight's current float value goes into the PrizeEntry, so later edits to
            // the config entry do not change the list built here.
            prizeEntries.Add(new PrizeEntry(name, angle, weightEntry.Value));
        }

        internal void Patch()
        {
            // ??= creates the Harmony instance only the first time, so a repeated Patch call
            // reuses it. PatchAll applies every Harmony patch class in this assembly.
            Harmony ??= new Harmony(Info.Metadata.GUID);
            Harmony.PatchAll();
        }

        internal void Unpatch()
        {
            // Removes only patches made under this instance's ID, and does nothing if Patch never
            // ran.
            Harmony?.UnpatchSelf();
        }

        /// <summary>
        /// Reads an embedded manifest resource into a byte array and hands it to the byte overload.
        /// Each failure returns false and leaves a message in error instead of throwing.
        /// </summary>
        public bool LoadBundle(string resource)
        {
            // Only one bundle is ever kept: once one has loaded, later calls return true without
            // reading the resource.
            if (HasLoadedABundle) return true;

            try
            {
                //Do what you need to do when the path isn't set
                if (string.IsNullOrEmpty(resource))
                {
                    error = "Null Or Empty Resource String!";
                    return false;
                }
                using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);

                if (stream == null)
                {
                    error = $"Could not find resource stream: {resource}";
                    return false;
                }
                // The stream length sizes the buffer up front before the copy.
                using var ms = new MemoryStream((int)stream.Length);
                stream.CopyTo(ms);
                // An empty resource leaves ms.Length at zero, which is reported as its own error.
                if (ms.Length <= 0)
                {
                    error = $"Empty memory stream!";
                    return false;
                }

                // The using declarations dispose both streams when this method returns, after
                // ToArray has already copied the bytes out.
                return LoadBundle(ms.ToArray());
            }
            catch (Exception e)
            {
                error = e.ToString();
                return false;
            }
        }
        /// <summary>
        /// Loads the bundle from raw bytes. On success it sets bundle and HasLoadedABundle
        /// together, which are the two fields Load and LoadModulePrefabsFromBundle check.
        /// </summary>
        public bool LoadBundle(byte[] resource)
        {
            if (HasLoadedABundle)
                return true;

            try
            {
                var tmpBundle = AssetBundle.LoadFromMemory(resource);
                if (tmpBundle != null)
                {
                    // DontUnloadUnusedAsset keeps Unity's unused-asset cleanup from unloading the
                    // bundle while nothing references it.
                    tmpBundle.hideFlags |= HideFlags.DontUnloadUnusedAsset;
                    this.bundle = tmpBundle;
                    this.HasLoadedABundle = true;
                    return true;
                }
                else
                {
                    // Does not return here; control falls through to the return false at the end.
                    error = "AssetBundle.LoadFromMemory returned null!";
                }
            }
            catch (Exception e)
            {
                error = e.ToString();
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns null whenever no bundle is loaded. Otherwise it loads by name and type, and
        /// flags the asset so unused-asset cleanup leaves it in memory.
        /// </summary>
        public T? Load<T>(string assetName) where T : UnityEngine.Object
        {
            try
            {
                if (HasLoadedABundle)
                {
                    T? tmpAsset = bundle.LoadAsset(assetName, typeof(T)) as T;
                    // If LoadAsset finds nothing, the as cast yields null and this line throws.
                    // The catch then stores the message in error, and the method returns null.
                    tmpAsset.hideFlags |= HideFlags.DontUnloadUnusedAsset;
                    return tmpAsset;
                }
            }
            catch (Exception e)
            {
                error = e.ToString();
            }
            return null;
        }
        /// <summary>
        /// Maps each listed GamblingSound to its clip field. Any other value gives null, as does a
        /// clip whose load failed.
        /// </summary>
        public AudioClip? GetClip(GamblingSound sound)
        {
            return sound switch
            {
                GamblingSound.Spin => spinSound,
                GamblingSound.SpinLoop => spinSong,
                GamblingSound.WheelLoop => wheelSong,
                GamblingSound.Win => winSound,
                GamblingSound.Loss => lossSound,
                GamblingSound.Jackpot => jackpotSound,
                GamblingSound.Click => clickSound,
                GamblingSound.Death => deathSound,
                GamblingSound.Cheater => cheaterSound,
                _ => null
            };
        }
    }
}
