/*
 * Runs the gambling plug-in outside the game from the command line. ShopOptions turns the
 * arguments into settings, and Shop.Start uses them to load the plug-in and build the game-side
 * objects it reaches for. Those objects are the managers, a local player, shop items, prefabs in
 * Resources and the named parts of each machine inside the plug-in's room module. Start then
 * advances time, generates the level and returns the Shop that holds the plug-in and player. After
 * that, each Act call either grabs a machine part found by its name path or steps time in fixed
 * frames, so Start must come before any Act.
 */
using System;
using System.Globalization;
using System.Linq;
using BepInEx.Bootstrap;
using Photon.Pun;
using REPOLib.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using Plugin = REPOGambling.REPOGambling;

namespace REPOGambling.Example
{
    public class ShopOptions
    {
        /// <summary>
        /// Defaults when no option is given: 50 currency, the "Service Station" level, no fixed
        /// seed and single player.
        /// </summary>
        public int Currency = 50;
        public string Level = "Service Station";
        public int? Seed;
        public bool Multiplayer;

        public static ShopOptions Parse(string[] args)
        {
            var options = new ShopOptions();
            // Each option that takes a value reads the next argument through ++i, so the loop
            // skips over it. For example, "--currency 80 --multiplayer" reads args[1] as 80 and
            // then resumes at i = 2. A trailing option with no value throws
            // IndexOutOfRangeException, and a non-number throws FormatException.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--currency": options.Currency = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--level": options.Level = args[++i]; break;
                    case "--seed": options.Seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                    case "--multiplayer": options.Multiplayer = true; break;
                    // Any word that is not an option, including a stray value, stops parsing with
                    // the usage text.
                    default: throw new ArgumentException($"Unknown option '{args[i]}'. Options: --currency N, --level NAME, --seed N, --multiplayer");
                }
            }
            return options;
        }
    }

    /// <summary>
    /// The host's part: loads the plug-in, sets up the game's side of the shop, generates the level and
    /// lets the player act.
    /// </summary>
    public class Shop
    {
        /// <summary>
        /// Seconds per simulated step that Wait feeds to Time.Step.
        /// </summary>
        public const float FrameTime = 0.02f;

        private Shop(Plugin plugin, PlayerAvatar player)
        {
            Plugin = plugin;
            Player = player;
        }

        public Plugin Plugin { get; }

        public PlayerAvatar Player { get; }

        public static Shop Start(ShopOptions options)
        {
            // The seed is set before anything else runs, so the level generated below repeats for
            // the same seed.
            if (options.Seed.HasValue)
            {
                UnityEngine.Random.InitState(options.Seed.Value);
            }
            // The multiplayer flag is set before the plug-in is loaded, so it is already in place
            // when the plug-in's Awake runs.
            SemiFunc.Multiplayer = options.Multiplayer;
            var plugin = Chainloader.LoadPlugin<Plugin>();

            // Each manager is a separate GameObject named after its type. StatsManager must exist
            // before StatSetRunCurrency and before the item dictionary is filled below.
            var stats = Add<StatsManager>();
            Add<PunManager>();
            // A mixer group is given so that GamblingAudioRPCHandler finds a SoundMasterGroup to
            // route through.
            Add<AudioManager>().SoundMasterGroup = new AudioMixerGroup { name = "Sound Master" };
            Add<TruckSafetySpawnPoint>().transform.position = new Vector3(0f, 0f, -30f);
            Add<AudioScare>();
            Add<EnvironmentDirector>();

            var player = Part(null, "Player", typeof(PhotonView), typeof(PlayerHealth), typeof(PlayerAvatar)).GetComponent<PlayerAvatar>();
            player.photonView = player.GetComponent<PhotonView>();
            // The owner actor number matches the local player, which lets WheelMachineRPCHandler
            // find this avatar by OwnerActorNr.
            player.photonView.OwnerActorNr = PhotonNetwork.LocalPlayer.ActorNumber;
            player.playerHealth = player.GetComponent<PlayerHealth>();
            player.isLocal = true;
            // A fixed id, because the game's upgrade records are keyed by steam id.
            player.steamID = "76500000000000001";
            // Without this avatar, chat lines fall back to the name "Player".
            Add<ChatManager>().playerAvatar = player;
            SemiFunc.StatSetRunCurrency(options.Currency);

            // Three shop items, each with its price, are registered by name in
            // StatsManager.itemDictionary and given an ItemAttributes component marked as a shop
            // item.
            foreach (var (itemName, price) in new[] { ("Item Health Pack", 4), ("Item Drone Battery", 6), ("Item Rubber Duck", 2) })
            {
                var item = new Item { name = itemName };
                stats.itemDictionary[itemName] = item;
                var attributes = Add<ItemAttributes>();
                attributes.item = item;
                attributes.shopItem = true;
                attributes.value = price;
            }

            var sign = Add<TextMeshPro>();
            sign.text = "SHOP";
            sign.font = new TMP_FontAsset { name = "Game Font", material = new Material(), atlasTexture = new Texture2D() };

            var enemy = new GameObject("Enemy - Duck");
            // The duck and the grenade are put in Resources under these paths.
            // PhotonNetwork.InstantiateRoomObject falls back to Resources.Load when a name is not
            // in its prefab pool.
            Resources.Add("Enemies/Enemy - Duck", enemy);
            Enemies.AllEnemies.Add(new EnemySetup { name = "Duck", prefab = enemy });
            var grenade = Part(null, "Item Grenade Explosive", typeof(Rigidbody), typeof(ItemGrenade));
            Resources.Add("Items/Item Grenade Explosive", grenade);

            // The bundle's modules are blank placeholders: the Gambling Room gets the layout that the
            // real prefab holds.
            var room = plugin.roomModulePrefab[0];
            // The first room module may be null, in which case no machine parts are built and
            // every machine action later reports that the machine is missing.
            if (room != null)
            {
                var grab = typeof(PhysGrabObjectGrabArea);
                var slot = Part(room, "Slot Machine");
                // The handle's path GFX/pachinko/Handle is the one Act's "slot" looks up. Only
                // parts that take a grab are given PhysGrabObjectGrabArea.
                Part(Part(Part(slot, "GFX"), "pachinko"), "Handle", grab);
                Part(slot, "Bet Up", grab);
                Part(slot, "Bet Down", grab);
                // These child names are the ones the RPC handlers look up: "Bet Text" for the bet
                // display, "Audio Source" for sounds, Roll, Roll1 and Roll2 for the reels, and
                // "Nade Origin" for the grenade.
                Part(slot, "Bet Text", typeof(TextMeshPro));
                Part(slot, "Audio Source", typeof(AudioSource));
                Part(slot, "Roll");
                Part(slot, "Roll1");
                Part(slot, "Roll2");
                Part(slot, "Nade Origin").transform.localPosition = new Vector3(0f, 1.5f, 0.5f);
                var wheel = Part(room, "Wheel Machine");
                // The wheel sits 5 units along x from the slot machine, and its "Rotator" child is
                // what RPC_SpinWheel turns.
                wheel.transform.localPosition = new Vector3(5f, 0f, 0f);
                Part(wheel, "Handle", grab);
                Part(wheel, "Rotator");
                Part(wheel, "Audio Source", typeof(AudioSource));
                Part(wheel, "Nade Origin");
            }

            Add<LevelGenerator>().Level = new Level { NarrativeName = options.Level, ResourcePath = "Shop" };
            var shop = new Shop(plugin, player);
            // Some game time passes before the shop, as in the game.
            shop.Wait(3f);
            LevelGenerator.Instance.Generate();
            return shop;
        }

        /// <summary>
        /// One player action: slot, up, down, wheel or "wait SECONDS".
        /// </summary>
        public void Act(string action)
        {
            var words = action.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Empty or blank input gives null, and "wait" with a missing or unreadable number
            // matches no case, so both print the usage line.
            switch (words.FirstOrDefault())
            {
                case "slot": Grab("Slot Machine", "GFX/pachinko/Handle"); break;
                case "up": Grab("Slot Machine", "Bet Up"); break;
                case "down": Grab("Slot Machine", "Bet Down"); break;
                case "wheel": Grab("Wheel Machine", "Handle"); break;
                case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                    Wait(seconds);
                    break;
                default: Console.WriteLine("Actions: slot, up, down, wheel, wait <seconds>"); break;
            }
        }

        public void Wait(float seconds)
        {
            // Steps whole frames until the total reaches the request, so a zero or negative time
            // steps nothing. Wait(0.05f) steps at 0, 0.02 and 0.04, giving 3 frames or 0.06
            // seconds.
            for (float waited = 0f; waited < seconds; waited += FrameTime)
            {
                UnityEngine.Time.Step(FrameTime);
            }
        }

        public static GameObject? Machine(string name)
        {
            // Case-sensitive substring match, so a clone named "Slot Machine(Clone)" also matches.
            // The first object found wins, and the result is null if none matches.
            return UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(o => o.name.Contains(name));
        }

        private void Grab(string machine, string part)
        {
            // Any missing step (machine, child path or grab component) gives null, and the message
            // then names only the machine.
            var grabArea = Machine(machine)?.transform.Find(part)?.GetComponent<PhysGrabObjectGrabArea>();
            if (grabArea == null)
            {
                Console.WriteLine($"There is no {machine} in this level.");
                return;
            }
            grabArea.Grab(Player);
        }

        private static T Add<T>() where T : Component
        {
            // Each call makes a new GameObject, so repeated calls give separate objects.
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        private static GameObject Part(GameObject? parent, string name, params Type[] components)
        {
            var part = new GameObject(name);
            // A null parent leaves the part at the root. Components are added in the order given,
            // so each one's Awake runs before the next is added.
            part.transform.parent = parent?.transform;
            foreach (var type in components)
            {
                part.AddComponent(type);
            }
            return part;
        }
    }
}
