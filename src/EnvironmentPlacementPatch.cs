/*
 * Harmony postfix on EnvironmentDirector.Setup that wires up gambling machines, but only in the
 * level whose narrative name is "Service Station". It finds active scene objects whose names
 * contain "Slot Machine" or "Wheel Machine", adds the state, audio and Photon RPC handler
 * components each one needs, and hooks the grab-start events of their handles and bet buttons to
 * the spin and bet methods. A spin checks the machine's busy flag and the run currency, deducts
 * the cost, and picks an outcome: a dev override, a forced win or loss, or a random result. In
 * multiplayer the outcome goes to all clients by RPC; in single player a local coroutine animates
 * the machine and then pays out. Payouts change run currency, grant upgrades or shop items, spawn
 * grenades or an enemy, or kill the player after a chat line, and static fields such as spinTimes
 * and the reel angle table are shared by every machine.
 */
using BepInEx.Bootstrap;
using Photon.Pun;
using REPOLib.Modules;
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
namespace REPOGambling
{
    /// <summary>
    /// Targets EnvironmentDirector.Setup by its method name string, and the postfix below runs
    /// after the game's own Setup each time it is called.
    /// </summary>
    [HarmonyPatch(typeof(EnvironmentDirector), "Setup")]
    public class EnvironmentPlacementPatch
    {
        private static PlayerAvatar playerAvatar = null!;
        private static AudioSource wheelAudio = null!;
        /// <summary>
        /// Counts wheel spins accepted on this client since the last jackpot. It is shared by every
        /// wheel, read by the Jackpot prize and zeroed only by ResetSpinCount.
        /// </summary>
        private static int spinTimes = 0;
        /// <summary>
        /// Minimum gap in seconds between two accepted spins of the same wheel, measured against
        /// WheelMachineState.LastSpinTime.
        /// </summary>
        private const float spinCooldown = 1.5f;
        // Shared with SlotMachineRPCHandler, so every client stops the reels on the same angles.
        internal static readonly string[] FruitNames = new[] { "Strawberry", "Spade", "Clove", "7", "Cherry" };
        /// <summary>
        /// Rows are reels 0 to 2 and columns follow the FruitNames order, so ReelFruitAngles[r][i]
        /// is the local X angle at which reel r stops to show FruitNames[i]; for example, result 3
        /// ("7") stops any reel at -255. Adding or reordering a fruit needs a matching column in
        /// every row.
        /// </summary>
        internal static readonly float[][] ReelFruitAngles = new float[][]
        {
            new float[] { -45f, -119f, -180f, -255, -330f },
            new float[] { -45f, -119f, -180f, -255, -330f },
            new float[] { -45f, -119f, -180f, -255, -330f }
        };

        /// <summary>
        /// Leaves early while no level is loaded yet or when the level is not "Service Station", so
        /// machines in other levels get no components or listeners.
        /// </summary>
        [HarmonyPostfix]
        private static void SlotMachinePlacement()
        {
            if (LevelGenerator.Instance.Level == null)
            {
                return;
            }
            if (LevelGenerator.Instance.Level.NarrativeName != "Service Station")
            {
                return;
            }
            // A cost of zero or less would let the wheel be spun for free and pass the currency
            // check with no money, so the config entry itself is overwritten with 1.
            if (REPOGambling.Instance.wheelSpinCost.Value <= 0)
            {
                REPOGambling.Instance.wheelSpinCost.Value = 1;
                Debug.LogWarning("[REPOGambling] wheelSpinCost was set to 0 or negative. Resetting to 1.");
            }
            // Slots and wheels are wired in two independent passes, and each pass logs when it
            // finds nothing.
            SetupSlotMachines();
            SetupWheelMachines();
        }

        /// <summary>
        /// Scans every active GameObject whose name contains "Slot Machine" and wires each one: the
        /// bet label, the state, audio and Photon components, and listeners on the handle and the
        /// two bet buttons.
        /// </summary>
        private static void SetupSlotMachines()
        {
            // The font is looked up once, before the loop, so every slot machine in the level gets
            // the same font.
            var validFont = FindFallbackFont();

            var slotMachines = GameObject.FindObjectsOfType<GameObject>().Where(obj => obj.name.Contains("Slot Machine"));

            int count = 0;
            foreach (var slot in slotMachines)
            {
                count++;

                // Children are found by exact path. A missing child yields null, and only the
                // matching interaction is skipped; the rest of the machine is still set up.
                var rollHandle = slot.transform.Find("GFX/pachinko/Handle");
                var betUp = slot.transform.Find("Bet Up");
                var betDown = slot.transform.Find("Bet Down");
                var betText = slot.transform.Find("Bet Text")?.GetComponent<TextMeshPro>();

                if (betText != null)
                {
                    if (validFont != null)
                    {
                        // The font and its own material are assigned together, so the label
                        // renders with the material that belongs to that font's atlas.
                        betText.font = validFont;
                        betText.fontSharedMaterial = validFont.material;
                        Debug.Log("[REPOGambling] Applied font: " + validFont.name);
                    }
                    else
                    {
                        Debug.LogWarning("[REPOGambling] Bet Text has no fallback font!");
                    }

                    // Shows the global slotBet rather than a per-machine value, so every slot
                    // machine displays and shares the same bet. ForceMeshUpdate rebuilds the text
                    // mesh immediately instead of waiting for the next render.
                    betText.text = $"Bet: ${REPOGambling.Instance.slotBet}K";
                    betText.ForceMeshUpdate();
                }


                // Setup components

                if (slot.GetComponent<SlotMachineState>() == null)
                {
                    // Components are added only when absent, so running setup again on the same
                    // object does not stack duplicates.
                    slot.AddComponent<SlotMachineState>();
                }

                if (slot.GetComponent<GamblingAudioRPCHandler>() == null)
                {
                    slot.AddComponent<GamblingAudioRPCHandler>();
                }

                // The PhotonView and slot RPC handler must exist before any grab listener fires,
                // because the spin and bet handlers send RPCs through this view in multiplayer.
                EnsurePhotonComponents(slot);

                // Setup interactions

                var rollGrabArea = rollHandle?.GetComponent<PhysGrabObjectGrabArea>();
                if (rollGrabArea != null)
                {
                    // Only the first grab area's start event is used. The lambda captures this
                    // machine and asks the grab area for its latest grabber at the moment of the
                    // grab, not at setup time.
                    rollGrabArea.grabAreas[0].grabAreaEventOnStart.AddListener(() => SpinSlotMachine(slot, rollGrabArea.GetLatestGrabber()));
                }

                var upGrabArea = betUp?.GetComponent<PhysGrabObjectGrabArea>();
                if (upGrabArea != null)
                {
                    // Bet Up and Bet Down both call UpdateMachineBet and differ only in the
                    // increase flag.
                    upGrabArea.grabAreas[0].grabAreaEventOnStart.AddListener(() => UpdateMachineBet(slot, true));
                }

                var downGrabArea = betDown?.GetComponent<PhysGrabObjectGrabArea>();
                if (downGrabArea != null)
                {
                    downGrabArea.grabAreas[0].grabAreaEventOnStart.AddListener(() => UpdateMachineBet(slot, false));
                }

                Debug.Log("[REPOGambling] Setup Slot machine!");

            }

            if (count == 0)
            {
                Debug.Log("[REPOGambling] No Slot Machines found in this level.");
            }
        }

        /// <summary>
        /// Diagnostic helper that logs every TMP_FontAsset Resources can find, including assets
        /// that are not used by any scene, together with the verdict of IsValidFont for each.
        /// </summary>
        private static void LogAvailableFonts()
        {
            var fonts = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();

            Debug.Log($"[REPOGambling] Found {fonts.Length} loaded fonts.");

            foreach (var font in fonts)
            {
                if (font == null)
                    continue;

                Debug.Log(
                    $"[REPOGambling] Font: {font.name} | " +
                    $"Valid: {IsValidFont(font)}"
                );
            }
        }

        /// <summary>
        /// Searches in order of preference: world TextMeshPro text in a loaded scene, then UI
        /// TextMeshProUGUI text, then the TMP default font, then any loaded font asset. The first
        /// font that passes IsValidFont wins. Returns null when none qualifies, which
        /// SetupSlotMachines handles by logging a warning.
        /// </summary>
        private static TMP_FontAsset FindFallbackFont()
        {
            // 1. Best source: existing TextMeshPro in the scene

            foreach (var tmp in Resources.FindObjectsOfTypeAll<TextMeshPro>())
            {
                if (tmp == null)
                    continue;

                // Skips the slot machines' own Bet Text labels, so the chosen font comes from
                // other game text.
                if (tmp.name == "Bet Text")
                    continue;

                // FindObjectsOfTypeAll also returns prefabs and assets that belong to no scene, so
                // only components inside a loaded scene are considered here.
                if (!tmp.gameObject.scene.IsValid() ||
                    !tmp.gameObject.scene.isLoaded) { continue; }

                if (IsValidFont(tmp.font))
                {
                    Debug.Log("[REPOGambling] Found game font: " + tmp.font.name);
                    return tmp.font;
                }
            }

            // Check UI text too

            foreach (var ui in Resources.FindObjectsOfTypeAll<TextMeshProUGUI>())
            {
                if (ui == null || !ui.gameObject.scene.IsValid() || !ui.gameObject.scene.isLoaded) { continue; }
                if (IsValidFont(ui.font))
                {
                    Debug.Log("[REPOGambling] Found UI font: " + ui.font.name);
                    return ui.font;
                }
            }

            // 2. TMP default

            var tmpDefault = TMP_Settings.defaultFontAsset;

            if (IsValidFont(tmpDefault))
                return tmpDefault;

            // 3. Any loaded valid TMP font

            var fonts = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();

            // Last resort: any font asset in memory, including fonts that no scene text uses.
            foreach (var font in fonts)
            {
                if (IsValidFont(font))
                {
                    Debug.Log(
                        "[REPOGambling] Using fallback font: " + font.name
                    );

                    return font;
                }
            }

            Debug.LogWarning("[REPOGambling] No valid TMP fonts found!");
            return null!;
        }

        /// <summary>
        /// A font counts as usable only when it has both a material and an atlas texture; a null
        /// font fails at the first check.
        /// </summary>
        private static bool IsValidFont(
            TMP_FontAsset font
        )
        {
            return
                font != null &&
                font.material != null &&
                font.atlasTexture != null;
        }

        /// <summary>
        /// Same pattern as the slot pass, for objects whose name contains "Wheel Machine": state
        /// and audio components, a spin listener on the "Handle" child, and Photon components.
        /// </summary>
        private static void SetupWheelMachines()
        {
            var wheelMachines = GameObject.FindObjectsOfType<GameObject>().Where(obj => obj.name.Contains("Wheel Machine"));

            int count = 0;
            foreach (var wheel in wheelMachines)
            {
                count++;
                // Setup components

                if (wheel.GetComponent<WheelMachineState>() == null)
                {
                    wheel.AddComponent<WheelMachineState>();
                }

                if (wheel.GetComponent<GamblingAudioRPCHandler>() == null)
                {
                    wheel.AddComponent<GamblingAudioRPCHandler>();
                }

                // Setup interactions
                var rollHandle = wheel.transform.Find("Handle");
                // Without a grab area on Handle, the wheel still gets its components but has no
                // spin trigger, and only a warning is logged.
                var grabArea = rollHandle?.GetComponent<PhysGrabObjectGrabArea>();
                if (grabArea != null)
                {
                    grabArea.grabAreas[0].grabAreaEventOnStart.AddListener(() => SpinWheel(wheel, grabArea.GetLatestGrabber()));
                    Debug.Log("[REPOGambling] Setup Wheel!");
                }
                else
                {
                    Debug.LogWarning("[REPOGambling] Wheel button not found or missing grab area.");
                }

                // The order relative to the listener does not matter here, because the listener
                // only runs on a later grab.
                EnsurePhotonComponents(wheel);
            }

            if (count == 0) Debug.Log("[REPOGambling] No Wheel Machines found in this level.");
        }

        /// <summary>
        /// Reuses an existing PhotonView or adds one, then clears its observed components and turns
        /// synchronization off, so the view carries RPCs only and streams no state. The RPC handler
        /// type is chosen from the object's name, so an object whose name contained both strings
        /// would get both handlers.
        /// </summary>
        private static void EnsurePhotonComponents(GameObject obj)
        {
            var view = obj.GetComponent<PhotonView>();
            if (view == null) view = obj.AddComponent<PhotonView>();
            view.ObservedComponents = new List<Component>();
            view.Synchronization = ViewSynchronization.Off;

            if (obj.name.Contains("Slot Machine") && obj.GetComponent<SlotMachineRPCHandler>() == null)
                obj.AddComponent<SlotMachineRPCHandler>();

            if (obj.name.Contains("Wheel Machine") && obj.GetComponent<WheelMachineRPCHandler>() == null)
                obj.AddComponent<WheelMachineRPCHandler>();
        }

        /// <summary>
        /// Runs when a player grabs a wheel's handle. It checks in turn for a WheelMachineState,
        /// the cooldown, the busy flag and enough run currency, and each failure returns before any
        /// money is taken. On success it records the spinner, locks the wheel, deducts the cost,
        /// picks a prize and starts the spin, by RPC in multiplayer or by a local coroutine in
        /// single player.
        /// </summary>
        private static void SpinWheel(GameObject wheelMachine, PlayerAvatar avatar)
        {
            var cost = REPOGambling.Instance.wheelSpinCost.Value;
            var currency = SemiFunc.StatGetRunCurrency();
            var state = wheelMachine.GetComponent<WheelMachineState>();

            if (state == null) return;

            // Example: a spin accepted at 10.0 s followed by a grab at 11.2 s gives 1.2 < 1.5, so
            // the grab is ignored; a grab at 11.6 s goes on to the next checks.
            if (Time.time - state.LastSpinTime < spinCooldown)
            {
                Debug.LogWarning("[REPOGambling] Spin request ignored due to cooldown.");
                return;
            }
            // The busy check comes after the cooldown, so a grab within 1.5 s of a spin starting
            // makes no sound, while a later grab during the 6.13 s spin plays the loss sound.
            if (state.IsSpinning)
            {
                PlayWheelSound(GamblingSound.Loss, wheelMachine.transform);
                Debug.Log("[REPOGambling] Wheel is already spinning!");
                return;
            }
            if (currency < cost)
            {
                PlayWheelSound(GamblingSound.Loss, wheelMachine.transform);
                Debug.Log("[REPOGambling] Not enough money for this action.");
                return;
            }

            Transform wheel = wheelMachine.transform.Find("Rotator");
            if (wheel == null)
            {
                Debug.LogWarning("[REPOGambling] Rotator transform not found!");
                return;
            }

            // The rotator is stored on the plugin instance, and each accepted spin overwrites it
            // with this wheel's rotator.
            REPOGambling.Instance.cachedWheelRotator = wheel;

            // -1 stands for an avatar without a PhotonView.
            state.LastActorNumber = avatar.photonView?.OwnerActorNr ?? -1;

            state.LastSpinTime = Time.time;
            state.IsSpinning = true;
            // Money is taken before the outcome is known, so every prize applies on top of a run
            // currency already reduced by the cost.
            SemiFunc.StatSetRunCurrency(currency - cost);
            // The counter grows with every accepted spin on this client and only a Jackpot resets
            // it, so the Jackpot payout depends on how many spins came before it.
            spinTimes++;

            PlayWheelSound(GamblingSound.Spin, wheelMachine.transform);
            PlayWheelSound(GamblingSound.WheelLoop, wheelMachine.transform);

            var prizes = REPOGambling.Instance.prizeEntries;
            PrizeEntry chosenPrize = null;

            // Dev config: check if we should force a specific prize
            var forcePrizeName = REPOGambling.Instance.devForcePrize.Value?.Trim();

            // After trimming, a non-empty devForcePrize that matches a prize name
            // case-insensitively skips the weighted roll; a name that matches no prize falls
            // through to the roll.
            if (!string.IsNullOrEmpty(forcePrizeName))
            {
                chosenPrize = prizes.FirstOrDefault(p => p.name.Equals(forcePrizeName, StringComparison.OrdinalIgnoreCase));
                if (chosenPrize != null)
                {
                    Debug.Log($"[REPOGambling] Dev config override: Forcing prize '{chosenPrize.name}'");
                }
                else
                {
                    Debug.LogWarning($"[REPOGambling] Dev config: Prize '{forcePrizeName}' not found — falling back to random.");
                }
            }

            if (chosenPrize == null)
            {
                // Weighted pick: roll is uniform in [0, totalWeight], and the first entry whose
                // running sum reaches roll wins. Example: weights 5, 3 and 2 give a total of 10; a
                // roll of 6.2 passes 5 and reaches 8 at the second entry, which is chosen. A
                // zero-weight entry adds nothing to the sum, so it can only win when it comes
                // first and roll is exactly 0.
                var totalWeight = prizes.Sum(p => p.weight);
                var roll = UnityEngine.Random.value * totalWeight;
                float cumulative = 0f;
                foreach (var entry in prizes)
                {
                    cumulative += entry.weight;
                    if (roll <= cumulative)
                    {
                        chosenPrize = entry;
                        break;
                    }
                }
            }

            // In multiplayer nothing is animated here: the prize name and the spinner's actor
            // number go to RPC_SpinWheel on every client, this one included. In single player the
            // coroutine is started directly on the plugin instance.
            if (SemiFunc.IsMultiplayer())
            {
                var view = wheelMachine.GetComponent<PhotonView>();
                view.RPC("RPC_SpinWheel", RpcTarget.All, view.ViewID, chosenPrize.name, avatar.photonView.OwnerActorNr);
            }
            else
            {
                REPOGambling.Instance.StartCoroutine(SpinWheelCoroutine(wheel, chosenPrize, cost, avatar, state));
            }
        }

        /// <summary>
        /// Turns a rotator the same way as SpinWheelCoroutine but plays no clicks and applies no
        /// prize. It is an instance method, so starting it needs an EnvironmentPlacementPatch
        /// instance.
        /// </summary>
        private IEnumerator SpinWheelVisualOnly(Transform wheel, float targetAngle)
        {
            float spinTime = 6.13f;
            float extraRotations = 1080f;
            // Three extra full turns (1080 degrees) are added so the wheel visibly spins before
            // landing. The final snap uses the bare targetAngle, which is the same orientation.
            float finalAngle = targetAngle + extraRotations;
            float startAngle = wheel.localEulerAngles.z;
            float elapsed = 0f;
            while (elapsed < spinTime)
            {
                float t = elapsed / spinTime;
                // SmoothStep eases in and out: t = 0.25 gives 0.15625 and t = 0.5 gives 0.5, so
                // the wheel speeds up and then slows down over the same 6.13 s.
                float eased = Mathf.SmoothStep(0f, 1f, t);
                float currentZ = Mathf.Lerp(startAngle, finalAngle, eased);
                wheel.localEulerAngles = new Vector3(wheel.localEulerAngles.x, wheel.localEulerAngles.y, currentZ);
                elapsed += Time.deltaTime;
                yield return null;
            }
            // Snap to final
            wheel.localEulerAngles = new Vector3(wheel.localEulerAngles.x, wheel.localEulerAngles.y, targetAngle);
            // No prize logic here — winner applies it directly
        }

        /// <summary>
        /// Lerps the rotator's local Z from its current angle to prize.angle plus 1080 over 6.13 s
        /// with SmoothStep easing, and sends a click each time the angle has moved at least 35
        /// degrees since the last click. It then snaps to prize.angle, applies the prize through
        /// HandleWheelPrize, and only after that clears IsSpinning, so the wheel stays locked until
        /// the prize is applied.
        /// </summary>
        public static IEnumerator SpinWheelCoroutine(Transform wheel, PrizeEntry prize, int cost, PlayerAvatar avatar, WheelMachineState state)
        {
            float spinTime = 6.13f;
            float elapsed = 0f;
            float startAngle = wheel.localEulerAngles.z;
            float extraRotations = 1080f;
            float targetAngle = prize.angle + extraRotations;
            float lastSoundAngle = startAngle;
            float soundStep = 35f;

            AudioClip tickSound = REPOGambling.Instance.clickSound;

            while (elapsed < spinTime)
            {
                float t = elapsed / spinTime;
                float eased = Mathf.SmoothStep(0f, 1f, t);
                float currentZ = Mathf.Lerp(startAngle, targetAngle, eased);
                wheel.localEulerAngles = new Vector3(wheel.localEulerAngles.x, wheel.localEulerAngles.y, currentZ);

                // The threshold is measured from the angle at the last click, not from multiples
                // of 35, so a frame that jumps 50 degrees moves the next click point to that
                // frame's angle.
                if (Mathf.Abs(currentZ - lastSoundAngle) >= soundStep)
                {
                    if (SemiFunc.IsMultiplayer())
                    {
                        // The PhotonView is looked up on the rotator's parent, which is the wheel
                        // machine object that EnsurePhotonComponents equipped.
                        var view = wheel.parent.gameObject.GetComponent<PhotonView>();
                        view.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Click);
                    }
                    else
                    {
                        PlayWheelSound(GamblingSound.Click, wheel.parent);
                    }
                    lastSoundAngle = currentZ;
                }

                elapsed += Time.deltaTime;
                yield return null;
            }

            // The loop stops before t reaches 1, so this snap covers the last fraction of the
            // turn. Because 1080 is three full turns, prize.angle is the same orientation as the
            // lerp target.
            wheel.localEulerAngles = new Vector3(wheel.localEulerAngles.x, wheel.localEulerAngles.y, prize.angle);
            // The rotator's parent is the machine object, which carries the RPC handler, the
            // PhotonView and the audio children that HandleWheelPrize and PlayWheelSound look up.
            HandleWheelPrize(prize, cost, wheel.transform.parent, avatar);
            state.IsSpinning = false;
        }

        /// <summary>
        /// Maps indices 0 to 7 onto eight PunManager upgrade calls, each raising one stat by 1 for
        /// the given player ID. The order must match upgradeNames in UpgradeAnnounce; for example,
        /// index 1 applies UpgradePlayerEnergy and is announced as "Player Stamina". Any other
        /// index only logs a warning.
        /// </summary>
        internal static void ApplyUpgradeDirect(int upgradeIndex, string steamID)
        {
            Action[] upgrades = new Action[]
            {
                () => PunManager.instance.UpgradeMapPlayerCount(steamID, 1),
                () => PunManager.instance.UpgradePlayerEnergy(steamID, 1),
                () => PunManager.instance.UpgradePlayerExtraJump(steamID, 1),
                () => PunManager.instance.UpgradePlayerGrabRange(steamID, 1),
                () => PunManager.instance.UpgradePlayerGrabStrength(steamID, 1),
                () => PunManager.instance.UpgradePlayerHealth(steamID, 1),
                () => PunManager.instance.UpgradePlayerSprintSpeed(steamID, 1),
                () => PunManager.instance.UpgradePlayerTumbleLaunch(steamID, 1),
            };

            if (upgradeIndex >= 0 && upgradeIndex < upgrades.Length)
            {
                upgrades[upgradeIndex]();
            }
            else
            {
                Debug.LogWarning($"[REPOGambling] Invalid upgrade index: {upgradeIndex}");
            }
        }

        /// <summary>
        /// Only the master client or a single-player game awards an item. Every other path returns
        /// an empty string, which AnnounceItemName treats as nothing to announce. Candidates are
        /// active ItemAttributes in the scene that are flagged as shop items and have a positive
        /// value, so only items currently present in the level can be awarded.
        /// </summary>
        private static string AwardRandomShopItem()
        {
            if (!SemiFunc.IsMasterClientOrSingleplayer() || StatsManager.instance == null)
            {
                return "";
            }
            var statsManager = StatsManager.instance;

            // Find all valid ItemAttributes in the scene
            var allItems = UnityEngine.Object.FindObjectsByType<ItemAttributes>(FindObjectsSortMode.None).Where(item => item != null && item.item != null && item.shopItem && item.value > 0 && item.gameObject.activeInHierarchy).ToList();

            if (allItems.Count == 0)
            {
                return "";
            }

            // Pick one at random
            var selectedItem = allItems[UnityEngine.Random.Range(0, allItems.Count)];
            // Any "(Clone)" suffix is removed so the name can match a key in itemDictionary; a
            // name that does not match is logged and awards nothing.
            string itemName = selectedItem.item.name.Replace("(Clone)", "").Trim();

            if (!statsManager.itemDictionary.ContainsKey(itemName))
            {
                Debug.LogWarning($"[REPOGambling] Item '{itemName}' not found in itemDictionary.");
                return "";
            }
            // The award is recorded through StatsManager.ItemPurchase under the cleaned name.
            statsManager.ItemPurchase(itemName);
            Debug.Log($"[REPOGambling] Awarded item: {itemName}");
            return itemName;
        }

        /// <summary>
        /// Applies the effect named by prize.name; a name not listed falls to the default and does
        /// nothing. Upgrade and Death need a non-null avatar and, in multiplayer, act only where
        /// that avatar is local, so if several clients run this for one spin, only the spinner's
        /// client applies them. The currency prizes have no such guard and change run currency
        /// wherever this method runs.
        /// </summary>
        public static void HandleWheelPrize(PrizeEntry prize, int cost, Transform parent, PlayerAvatar avatar)
        {
            Debug.Log($"[REPOGambling] Applying prize '{prize.name}' to player {avatar?.name ?? "NULL"}");

            var rpcHandler = parent?.GetComponent<WheelMachineRPCHandler>();

            // Early null guard for the two prizes that act on the avatar; the Death case repeats
            // the check below.
            if (prize.name == "Upgrade" || prize.name == "Death")
            {
                if (avatar == null)
                {
                    Debug.LogError($"[REPOGambling] Cannot apply {prize.name} prize: avatar is null.");
                    return;
                }
            }
            switch (prize.name)
            {
                case "Upgrade":
                    if (SemiFunc.IsMultiplayer() && !avatar.isLocal)
                    {
                        Debug.Log($"[REPOGambling] Skipping prize application; this is not the local player.");
                        return;
                    }

                    string steamIDRandom = SemiFunc.PlayerGetSteamID(avatar);
                    // Range with int arguments excludes the upper bound, so this gives 0 to 7, the
                    // eight entries of ApplyUpgradeDirect and UpgradeAnnounce.
                    int randomUpgradeIndex = UnityEngine.Random.Range(0, 8);

                    if (SemiFunc.IsMultiplayer())
                    {
                        if (rpcHandler == null)
                        {
                            Debug.LogError("[REPOGambling] Missing WheelMachineRPCHandler for multiplayer upgrade.");
                            return;
                        }

                        // In multiplayer the index and player ID go only to the master client,
                        // while the announcement and the win sound below run straight away on this
                        // client.
                        rpcHandler.photonView.RPC("RPC_ApplyUpgrade", RpcTarget.MasterClient, randomUpgradeIndex, steamIDRandom);
                    }
                    else
                    {
                        ApplyUpgradeDirect(randomUpgradeIndex, steamIDRandom);
                    }
                    UpgradeAnnounce(randomUpgradeIndex, avatar);
                    PlayWheelSound(GamblingSound.Win, parent);
                    break;

                case "Mystery Prize":
                    // Range(0, 3) yields 0, 1 or 2, so each branch has a one-in-three chance, and
                    // branches 0 and 1 are each split 50/50 again.
                    int chance = UnityEngine.Random.Range(0, 3);
                    Debug.Log($"[REPOGambling] Wheel prize {chance} for {prize.name}");
                    switch (chance)
                    {
                        case 0:
                            // Half of branch 0 throws five grenades from the machine's Nade
                            // Origin. The other half spawns a random enemy from REPOLib's
                            // registered list at the truck safety spawn point and plays a soft
                            // scare sound.
                            if (UnityEngine.Random.value < 0.5f)
                            {
                                SpecialPrize(parent);
                                PlayWheelSound(GamblingSound.Death, parent);
                            }
                            else
                            {
                                // enemy goes here
                                Debug.Log(TruckSafetySpawnPoint.instance.transform.position);
                                var enemies = REPOLib.Modules.Enemies.AllEnemies;
                                var index = UnityEngine.Random.Range(0, enemies.Count);
                                REPOLib.Modules.Enemies.SpawnEnemy(enemies[index], TruckSafetySpawnPoint.instance.transform.position, Quaternion.identity, false);
                                AudioScare.instance.PlaySoft();
                            }
                            break;

                        case 1:
                            // Half of branch 1 grants an upgrade under the same local-player and
                            // RPC rules as the Upgrade prize. The other half awards a random shop
                            // item and announces it, and that award only happens on the master
                            // client or in single player.
                            if (UnityEngine.Random.value < 0.5f)
                            {
                                if (avatar == null)
                                {
                                    Debug.LogError("[REPOGambling] Cannot apply Mystery upgrade prize: avatar is null.");
                                    break;
                                }
                                if (SemiFunc.IsMultiplayer() && !avatar.isLocal)
                                {
                                    Debug.Log($"[REPOGambling] Skipping prize application; this is not the local player.");
                                    break;
                                }

                                string steamIDMystery = SemiFunc.PlayerGetSteamID(avatar);
                                int mysteryUpgradeIndex = UnityEngine.Random.Range(0, 8);

                                if (SemiFunc.IsMultiplayer())
                                {
                                    if (rpcHandler == null)
                                    {
                                        Debug.LogError("[REPOGambling] Missing WheelMachineRPCHandler for multiplayer mystery upgrade.");
                                        break;
                                    }

                                    rpcHandler.photonView.RPC("RPC_ApplyUpgrade", RpcTarget.MasterClient, mysteryUpgradeIndex, steamIDMystery);
                                }
                                else
                                {
                                    ApplyUpgradeDirect(mysteryUpgradeIndex, steamIDMystery);
                                }
                            // The announcement and the sound sit inside the upgrade branch, so an
                            // upgrade attempt that breaks out early stays silent.
                            UpgradeAnnounce(mysteryUpgradeIndex, avatar);
                            PlayWheelSound(GamblingSound.Win, parent);
                            }else{
                                var itemName = AwardRandomShopItem();
                                AnnounceItemName(itemName, avatar);
                            }
                            break;

                        case 2:
                            // Branch 2 adds a flat 4 to the run currency.
                            SemiFunc.StatSetRunCurrency(SemiFunc.StatGetRunCurrency() + 4);
                            PlayWheelSound(GamblingSound.Win, parent);
                            break;

                        default:
                            SemiFunc.StatSetRunCurrency(SemiFunc.StatGetRunCurrency() + 5);
                            PlayWheelSound(GamblingSound.Win, parent);
                            break;
                    }
                    break;

                // The payout depends on spinTimes, which on the spinning client already includes
                // this spin. Example with wheelJackpotMultiplier 10: a jackpot on the 1st spin
                // pays 9 and on the 2nd pays 8; from the 3rd spin on it pays times + 2, so the 3rd
                // pays 5 and the 7th pays 9. The counter is then zeroed.
                case "Jackpot":
                    int payout;
                    var times = spinTimes;
                    var baseJackpot = REPOGambling.Instance.wheelJackpotMultiplier.Value;

                    if (times >= 3)
                    {
                        payout = times + 2;
                    }else{
                        payout = Mathf.Max(0, baseJackpot - times);
                    }
                    
                    SemiFunc.StatSetRunCurrency(SemiFunc.StatGetRunCurrency() + payout);
                    ResetSpinCount();
                    PlayWheelSound(GamblingSound.Jackpot, parent);
                    break;

                case "Lose":
                    // Lose takes the cost again on top of the amount deducted when the spin
                    // started, and the result never goes below zero.
                    SemiFunc.StatSetRunCurrency(Mathf.Max(0, SemiFunc.StatGetRunCurrency() - cost));
                    PlayWheelSound(GamblingSound.Loss, parent);
                    break;

                case "Bankruptcy":
                    // Bankruptcy sets run currency to 0, whatever it was.
                    SemiFunc.StatSetRunCurrency(0);
                    PlayWheelSound(GamblingSound.Loss, parent);
                    break;

                case "Death":
                    if (avatar == null)
                    {
                        Debug.LogError("[REPOGambling] Cannot apply Death prize: avatar is null.");
                        return;
                    }

                    if (SemiFunc.IsMultiplayer() && !avatar.isLocal)
                    {
                        Debug.Log($"[REPOGambling] Skipping prize application; this is not the local player.");
                        return;
                    }

                    // The death sound plays first. WheelSelfDestruction then shows a chat line and
                    // kills the avatar once the line has been typed.
                    PlayWheelSound(GamblingSound.Death, parent);
                    WheelSelfDestruction(avatar);
                    break;

                default:
                    // No prize.
                    break;
            }
        }

        /// <summary>
        /// In multiplayer this only sends RPC_PlaySound to all clients with the sound's int value
        /// and returns. In single player it plays the clip through the machine's "Audio Source" or
        /// "Audio" child. It accepts any machine transform, not only wheels.
        /// </summary>
        private static void PlayWheelSound(GamblingSound sound, Transform machine)
        {
            if (machine == null)
            {
                Debug.LogWarning($"[REPOGambling] Cannot play {sound}: machine transform is null.");
                return;
            }

            var go = machine.gameObject;

            if (SemiFunc.IsMultiplayer())
            {
                // Networked sound trigger
                var view = go.GetComponent<PhotonView>();
                if (view != null)
                {
                    view.RPC("RPC_PlaySound", RpcTarget.All, (int)sound);
                }
                else
                {
                    Debug.LogWarning("[REPOGambling] No PhotonView found on wheel machine for sound RPC.");
                }
                return;
            }

            // Solo fallback: local AudioSource
            var sourceObj = go.transform.Find("Audio Source") ?? go.transform.Find("Audio");
            var audio = sourceObj?.GetComponent<AudioSource>();

            if (audio == null)
            {
                Debug.LogWarning($"[REPOGambling] AudioSource not found on wheel machine '{go.name}'.");
                return;
            }

            var clip = REPOGambling.Instance.GetClip(sound);
            if (clip == null)
            {
                Debug.LogWarning($"[REPOGambling] Missing audio clip for sound: {sound}");
                return;
            }

            // Route through game's audio mixer
            if (AudioManager.instance != null && AudioManager.instance.SoundMasterGroup != null)
            {
                audio.outputAudioMixerGroup = AudioManager.instance.SoundMasterGroup;
            }

            // Hardcoded volumes for special cases
            float volume = sound switch
            {
                GamblingSound.SpinLoop => 0.7f,
                GamblingSound.WheelLoop => 0.7f,
                _ => 1f,
            };

            audio.PlayOneShot(clip, volume);
        }

        /// <summary>
        /// Reads PlayerHealth's non-public instance field "health" by reflection. It returns 0 when
        /// the avatar, its health component or the field is missing, so IsPlayerAlive reports such
        /// a player as not alive.
        /// </summary>
        public static int GetHealth(PlayerAvatar avatar)
        {
            if (avatar == null || avatar.playerHealth == null) return 0;

            var field = typeof(PlayerHealth).GetField("health", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field != null ? (int)field.GetValue(avatar.playerHealth) : 0;
        }

        public static bool IsPlayerAlive(PlayerAvatar avatar) => GetHealth(avatar) > 0;

        /// <summary>
        /// Schedules a possessed chat line naming the upgrade, using one of two prefixes chosen
        /// 50/50 and typed in blue at speed 2. A missing or disabled avatar, an out-of-range index
        /// or a missing ChatManager skips the message. Any exception from the chat calls is logged
        /// instead of thrown, so the prize flow carries on.
        /// </summary>
        private static void UpgradeAnnounce(int index, PlayerAvatar avatar)
        {
            if (avatar == null || avatar.isDisabled) return;
            var upgradeNames = new[]
            {
                "Map Player Count",
                "Player Stamina",
                "Extra Jump",
                "Grab Range",
                "Grab Strength",
                "Health",
                "Sprint Speed",
                "Tumble Launch"
            };

            if (index < 0 || index >= upgradeNames.Length)
            {
                Debug.LogWarning($"[REPOGambling] Invalid upgrade announce index: {index}");
                return;
            }

            var chatManager = ChatManager.instance;
            if (chatManager == null)
            {
                Debug.LogWarning("[REPOGambling] ChatManager missing; skipping upgrade announcement.");
                return;
            }

            try
            {
                var prefix = UnityEngine.Random.value > 0.5f ? "Upgraded" : "Just what I wanted, a";
                // PossessChatScheduleStart and PossessChatScheduleEnd bracket the single
                // PossessChat call, in that order.
                chatManager.PossessChatScheduleStart();
                chatManager.PossessChat(ChatManager.PossessChatID.Gun, $"{prefix} {upgradeNames[index]}", 2f, Color.blue);
                chatManager.PossessChatScheduleEnd();
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[REPOGambling] Failed to show upgrade announcement: {ex}");
            }
        }

        /// <summary>
        /// Same scheme as UpgradeAnnounce for an awarded shop item. An empty name, which is what
        /// AwardRandomShopItem returns when nothing was awarded, only logs a warning.
        /// </summary>
        private static void AnnounceItemName(string itemName, PlayerAvatar avatar)
        {
            if (avatar == null || avatar.isDisabled) return;

            if (string.IsNullOrEmpty(itemName))
            {
                Debug.LogWarning("[REPOGambling] Item name is missing; skipping name announcement.");
                return;
            }

            var chatManager = ChatManager.instance;
            if (chatManager == null)
            {
                Debug.LogWarning("[REPOGambling] ChatManager missing; skipping name announcement.");
                return;
            }

            try
            {
                var prefix = UnityEngine.Random.value > 0.5f ? "Found a free" : "Looks like I got a free";
                chatManager.PossessChatScheduleStart();
                chatManager.PossessChat(ChatManager.PossessChatID.Gun, $"{prefix} {itemName}", 2f, Color.gold);
                chatManager.PossessChatScheduleEnd();
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[REPOGambling] Failed to show item announcement: {ex}");
            }
        }

        /// <summary>
        /// Picks a random line from the plugin's deathLines, has the chat type it in red, and
        /// starts DelayedDeath timed to the line's length, so the player dies shortly after the
        /// line finishes. It returns without killing anyone when the avatar is missing or disabled
        /// or when there is no ChatManager.
        /// </summary>
        private static void WheelSelfDestruction(PlayerAvatar avatar)
        {
            if (avatar == null || avatar.isDisabled) return;

            var chatManager = ChatManager.instance;
            if (chatManager == null) return;

            chatManager.PossessChatScheduleStart();
            var message = REPOGambling.Instance.deathLines[UnityEngine.Random.Range(0, REPOGambling.Instance.deathLines.Count)];
            float typingSpeed = 2f;
            chatManager.PossessChat(ChatManager.PossessChatID.EnemyTumbler, message, typingSpeed, Color.red, 0f, true);
            chatManager.PossessChatScheduleEnd();

            REPOGambling.Instance.StartCoroutine(DelayedDeath(avatar, message.Length, typingSpeed));
        }

        /// <summary>
        /// Acts only on the client whose Photon actor number equals actorNumber and returns
        /// everywhere else. On that client it takes ChatManager.instance.playerAvatar as the avatar
        /// to kill, types a random taunt, starts the timed death, and also throws grenades from the
        /// machine.
        /// </summary>
        private static void CheaterDestruction(Transform machineParent, int actorNumber)
        {
            if (PhotonNetwork.LocalPlayer.ActorNumber != actorNumber) return;
            var avatar = ChatManager.instance?.playerAvatar;
            if (avatar == null || avatar.isDisabled) return;

            var chatManager = ChatManager.instance;
            if (chatManager == null) return;

            chatManager.PossessChatScheduleStart();
            var messageOptions = new List<string>
            {
                "You thought I wouldn't notice? CHEATER!",
                "Nice try, cheater.",
                "Dirty rotten cheater!",
                "The house always wins. CHEATER!",
                "Cheater Cheater Cheater Cheater!",
                "Don't do that AGAIN!",
                "Slot machine compromised.",
                "Cheating is a deadly sin.",
                "You pulled more than a handle. Cheater Detected!",
                "Tax man doesn't like cheaters",
                "Trying to cheat?",
                "Security breach: life privileges revoked.",
                "Cheating is a gamble you lost.",
                "Look at this pathetic cheater!",
                "Bet tampering: Deleting user!",
                "Busted for bet tampering."
            };
            var message = messageOptions[UnityEngine.Random.Range(0, messageOptions.Count)];
            float typingSpeed = 2f;
            chatManager.PossessChat(ChatManager.PossessChatID.EnemyTumbler, message, typingSpeed, Color.red, 0f, true);
            chatManager.PossessChatScheduleEnd();

            REPOGambling.Instance.StartCoroutine(DelayedDeath(avatar, message.Length, typingSpeed));
            SpecialPrize(machineParent);
        }

        /// <summary>
        /// Waits messageLength × 0.082 / typingSpeed seconds plus a 1.1 s buffer, then sets health
        /// to 0 and calls Hurt(1, false). Example: a 30-character line at speed 2 waits 30 × 0.082
        /// / 2 + 1.1 = 2.33 s. A typingSpeed of zero or less waits only the 1.1 s buffer.
        /// </summary>
        private static IEnumerator DelayedDeath(PlayerAvatar avatar, int messageLength, float typingSpeed)
        {
            float letterDelay = 0.082f;
            float buffer = 1.1f;

            float waitTime = ((typingSpeed > 0) ? (messageLength * letterDelay) / typingSpeed : 0f) + buffer;
            yield return new WaitForSeconds(waitTime);

            // Checked again after the wait, because the avatar can be destroyed or disabled in the
            // meantime.
            if (avatar != null && !avatar.isDisabled)
            {
                avatar.playerHealth.health = 0;
                avatar.playerHealth.Hurt(1, false);
            }
        }

        /// <summary>
        /// Returns false as soon as any result is outside the fruit range. Otherwise it returns
        /// true for three of a kind, any pair or any 7, which are the results SpinAndStop treats as
        /// wins. With the current FruitNames, Strawberry, Spade, Clove (0, 1, 2) has no pair and no
        /// 7, so it counts as a loss.
        /// </summary>
        private static bool IsWinningSlotResult(int[] results, string[] fruitNames)
        {
            if (results.Any(r => r < 0 || r >= fruitNames.Length)) return false;

            int sevenIndex = Array.IndexOf(fruitNames, "7");
            int strawberryIndex = Array.IndexOf(fruitNames, "Strawberry");
            bool allMatch = results.All(r => r == results[0]);

            var groups = results.GroupBy(r => r).ToDictionary(g => g.Key, g => g.Count());
            bool anyTwoMatch = groups.Any(g => g.Value == 2);
            bool anySeven = sevenIndex >= 0 && results.Contains(sevenIndex);
            bool anyTwoMatchPlusStrawberry = anyTwoMatch && strawberryIndex >= 0 && results.Contains(strawberryIndex);

            return allMatch || anyTwoMatchPlusStrawberry || anyTwoMatch || anySeven;
        }

        /// <summary>
        /// In multiplayer only the master client runs this method; every other client returns at
        /// the first guard. The master checks the state, clamps the bet, checks and deducts
        /// currency, plays the spin sounds and decides the three reel results. It then broadcasts
        /// the results with RPC_SpinSlot, or in single player runs SpinAndStop locally.
        /// </summary>
        private static void SpinSlotMachine(GameObject slotMachine, PlayerAvatar avatar)
        {
            bool isMultiplayer = SemiFunc.IsMultiplayer();
            bool isMaster = PhotonNetwork.IsMasterClient;

            // Guard clause — only master client needs to process in multiplayer
            if (isMultiplayer && !isMaster)
            {
                Debug.Log("[REPOGambling] Not master client — waiting for RPC.");
                return;
            }

            // A force-win chance of 1 or more would make every spin a win, so the config entry
            // itself is reset to 0.07.
            if (REPOGambling.Instance.slotForceWinChance.Value >= 1f)
            {
                Debug.LogWarning("[REPOGambling] ForceSlotWinChance was set to 100%. Reverting to default (0.07).");
                REPOGambling.Instance.slotForceWinChance.Value = 0.07f;
            }

            var state = slotMachine.GetComponent<SlotMachineState>();
            if (state == null)
            {
                Debug.LogWarning("[REPOGambling] SlotMachineState missing, adding new.");
                state = slotMachine.AddComponent<SlotMachineState>();
            }

            if (state.IsSpinning)
            {
                Debug.Log("[REPOGambling] This slot machine is already spinning!");
                return;
            }

            // The charge is the global slotBet clamped to at least 2 and at most maxSlotCost.
            // Example: slotBet 12 with maxSlotCost 10 charges 10.
            int cost = REPOGambling.Instance.slotBet;

            if (cost < 2)
            {
                cost = 2;
                Debug.LogWarning("[REPOGambling] Slot bet was set lower than 2, readjusting to 2");
            }
            if (cost > REPOGambling.Instance.maxSlotCost.Value)
            {
                cost = REPOGambling.Instance.maxSlotCost.Value;
                Debug.LogWarning($"[REPOGambling] Slot bet was set higher than 10, readjusting to {REPOGambling.Instance.maxSlotCost.Value}");
            }

            int currency = SemiFunc.StatGetRunCurrency();
            var audio = slotMachine.transform.Find("Audio Source")?.GetComponent<AudioSource>();

            if (currency < cost)
            {
                if (audio != null) audio.PlayOneShot(REPOGambling.Instance.lossSound);
                Debug.Log("[REPOGambling] Not enough money for this action.");
                return;
            }

            // All guards passed — now lock it
            state.IsSpinning = true;
            if (SemiFunc.IsMultiplayer())
            {
                // The spinner's actor number is kept so that UpdateMachineBet can later punish
                // whoever last spun this machine.
                state.lastActorNumber = avatar.photonView?.OwnerActorNr ?? -1; // Store who initiated the spin

            }
            SemiFunc.StatSetRunCurrency(currency - cost);

            if (SemiFunc.IsMultiplayer())
            {
                var spinSoundView = slotMachine.GetComponent<PhotonView>();
                spinSoundView.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Spin);
                spinSoundView.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.SpinLoop);
            }
            else
            {
                if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.Spin));
                if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.SpinLoop), 0.7f);
            }
            var nadeOrigin = slotMachine.transform.Find("Nade Origin");
            if (nadeOrigin == null)
            {
                Debug.Log("[REPOGambling] Special Prize Origin could not be found..");
            }
            var fruitNames = FruitNames;
            float[][] reelFruitAngles = ReelFruitAngles;

            int[] results = new int[3];
            // A devForceSlotResult from 0 to 4 forces every present reel to that fruit; any other
            // value, such as -1, turns the override off.
            int forcedDevIndex = REPOGambling.Instance.devForceSlotResult.Value;
            bool forceDevResult = forcedDevIndex >= 0 && forcedDevIndex < fruitNames.Length;

            var rolls = new Transform[3];
            // The force-win roll comes first, and a force loss is only rolled when that fails.
            // With a win chance of 0.07 and a loss chance of 0.3, a spin is a forced loss with
            // probability 0.93 × 0.3 = 0.279.
            bool isForceWinSpin = UnityEngine.Random.value < REPOGambling.Instance.slotForceWinChance.Value;
            bool isForceLossSpin = !isForceWinSpin && UnityEngine.Random.value < REPOGambling.Instance.slotForceLossChance.Value;
            int forcedWinIndex = GetForcedIndexForWinType(REPOGambling.Instance.slotForceWinType.Value, fruitNames);

            for (int i = 0; i < 3; i++)
            {
                // The reel children are named "Roll", "Roll1" and "Roll2". A missing reel is
                // marked with -1 in results.
                string rollName = i == 0 ? "Roll" : $"Roll{i}";
                rolls[i] = slotMachine.transform.Find(rollName);

                if (rolls[i] == null)
                {
                    Debug.LogWarning($"[REPOGambling] Could not find {rollName}!");
                    results[i] = -1; // Placeholder for missing roll
                }
            }
            // Dev forced result override (highest priority)
            if (forceDevResult)
            {
                for (int i = 0; i < 3; i++)
                {
                    results[i] = rolls[i] == null ? -1 : forcedDevIndex;
                }
                Debug.Log($"[REPOGambling] Developer forced slot result: {forcedDevIndex} ({fruitNames[forcedDevIndex]})");
            }
            else if (isForceWinSpin)
            {
                // Ensure exact win patterns
                ApplyForcedWinResult(results, rolls, fruitNames, REPOGambling.Instance.slotForceWinType.Value);
                Debug.Log($"[REPOGambling] Force win result: {fruitNames[results[0]]}, {fruitNames[results[1]]}, {fruitNames[results[2]]}");
            }
            else if (isForceLossSpin)
            {
                // Rerolls all reels until IsWinningSlotResult reports a non-paying result. Each
                // try loses with probability 24/125, that is three different fruits none of which
                // is the 7, so reaching 100 tries is very unlikely. A missing reel's -1 makes the
                // check false at once, so the first try is kept.
                int attempts = 0;
                do
                {
                    attempts++;
                    for (int i = 0; i < 3; i++)
                    {
                        results[i] = rolls[i] == null ? -1 : UnityEngine.Random.Range(0, fruitNames.Length);
                    }
                    if (attempts > 100)
                    {
                        // Very unlikely path, but prevents a hang.
                        Debug.LogWarning("[REPOGambling] Force loss failed to find a clean losing result after 100 attempts. Falling back to hardcoded loss.");
                        results[0] = 0;
                        results[1] = 1;
                        results[2] = 2;
                        break;
                    }
                } while (IsWinningSlotResult(results, fruitNames));

                Debug.Log($"[REPOGambling] Force loss result after {attempts} attempts: {string.Join(", ", results.Select(r => r < 0 ? "missing" : fruitNames[r]))}");
            }
            else
            {
                // Default random spin
                for (int i = 0; i < 3; i++)
                {
                    // Each present reel gets a uniform fruit index from 0 to 4.
                    results[i] = rolls[i] == null ? -1 : UnityEngine.Random.Range(0, fruitNames.Length);
                }
            }
            
            // In multiplayer the results array and the view ID go to every client, this one
            // included, through RPC_SpinSlot, and nothing is animated or paid in this method.
            if (SemiFunc.IsMultiplayer())
            {
                Debug.Log("Start RPC Condition");
                var view = slotMachine.gameObject.GetComponent<PhotonView>();
                if (view != null)
                {
                    Debug.Log(slotMachine.name);
                    Debug.Log("Passed RPC Condition");
                    view.RPC("RPC_SpinSlot", RpcTarget.All, view.ViewID, results);

                }
                Debug.Log($"[REPOGambling] Slot Results: {results[0]}, {results[1]}, {results[2]} | ForceWin: {isForceWinSpin}");
            }
            else
            {
                REPOGambling.Instance.StartCoroutine(SpinAndStop(rolls, results, reelFruitAngles, fruitNames, audio, state, nadeOrigin));
                Debug.Log($"[REPOGambling] Slot Results: {results[0]}, {results[1]}, {results[2]} | ForceWin: {isForceWinSpin}");
            }
        }

        /// <summary>
        /// Maps the single-symbol win types to that symbol's index in names, or -1 if the symbol is
        /// missing from names. Any other type gets a random index.
        /// </summary>
        private static int GetForcedIndexForWinType(SlotForceWinType type, string[] names)
        {
            int sevenIndex = Array.IndexOf(names, "7");
            int cherryIndex = Array.IndexOf(names, "Cherry");
            int berryIndex = Array.IndexOf(names, "Strawberry");
            int spadeIndex = Array.IndexOf(names, "Spade");
            int cloveIndex = Array.IndexOf(names, "Clove");
            switch (type)
            {
                case SlotForceWinType.Jackpot:
                    return sevenIndex;
                case SlotForceWinType.Cherry:
                    return cherryIndex;
                case SlotForceWinType.Berry:
                    return berryIndex;
                case SlotForceWinType.Spade:
                    return spadeIndex;
                case SlotForceWinType.Clove:
                    return cloveIndex;
                default:
                    return UnityEngine.Random.Range(0, names.Length);
            }
        }

        /// <summary>
        /// Handles one press of Bet Up or Bet Down. If this machine's cheaterCount is above 5, it
        /// first resets the counter, plays the cheater sound and kills either the last spinner
        /// (multiplayer) or the local player (single player). It then moves the shared slotBet by
        /// one within [2, maxSlotCost], but a press while the machine is spinning adds to
        /// cheaterCount, plays the death sound and leaves the bet as it was.
        /// </summary>
        private static void UpdateMachineBet(GameObject slotMachine, bool increase)
        {
            TextMeshPro text = slotMachine.transform.Find("Bet Text").GetComponent<TextMeshPro>();
            if (text == null)
            {
                Debug.LogWarning("[REPOGambling] Could not find TextMesh on slot machine!");
                return;
            }

            var audio = slotMachine.transform.Find("Audio Source")?.GetComponent<AudioSource>();
            var state = slotMachine.GetComponent<SlotMachineState>();
            // Example: six bet changes attempted during spins bring cheaterCount to 6, and the
            // next press of either button, spinning or not, triggers the punishment before the bet
            // logic runs. Presses at a limit of the bet range never count.
            if (state.cheaterCount > 5)
            {
                state.cheaterCount = 0;
                var nadeOrigin = slotMachine.transform.Find("Nade Origin");
                if (nadeOrigin == null)
                {
                    Debug.Log("[REPOGambling] Special Prize Origin could not be found..");
                }

                if (SemiFunc.IsMultiplayer())
                {
                    var view = slotMachine.GetComponent<PhotonView>();
                    view.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Cheater);
                }
                else
                {
                    if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.Cheater));
                }
                if (SemiFunc.IsMultiplayer())
                {
                    int cheaterActorNumber = state.lastActorNumber;
                    if (cheaterActorNumber != -1)
                    {
                        // CheaterDestruction only acts when this client's actor number equals the
                        // cached one.
                        CheaterDestruction(slotMachine.transform, cheaterActorNumber);
                    }
                    else
                        Debug.LogWarning("[REPOGambling] No actor number cached — cheater not punished.");
                }
                else
                {
                    // In single player the local PlayerAvatar dies at once: health is set to 0 and
                    // then 1 damage is applied.
                    PlayerAvatar.instance.playerHealth.health = 0;
                    PlayerAvatar.instance.playerHealth.Hurt(1, false);
                }

            }

            if (increase && REPOGambling.Instance.slotBet < REPOGambling.Instance.maxSlotCost.Value)
            {
                if (state.IsSpinning)
                {
                    state.cheaterCount++;

                    if (SemiFunc.IsMultiplayer())
                    {
                        var view = slotMachine.GetComponent<PhotonView>();
                        view.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Death);
                    }
                    else
                    {
                        if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.Death));
                    }
                    return;
                }
                REPOGambling.Instance.slotBet++;
            }

            if (!increase && REPOGambling.Instance.slotBet > 2)
            {
                if (state.IsSpinning)
                {
                    state.cheaterCount++;

                    if (SemiFunc.IsMultiplayer())
                    {
                        var view = slotMachine.GetComponent<PhotonView>();
                        view.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Death);
                    }
                    else
                    {
                        if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.Death));
                    }
                    return;
                }
                REPOGambling.Instance.slotBet--;
            }

            Debug.Log($"[REPOGambling] Slot bet changed to: {REPOGambling.Instance.slotBet}");
            // The label is rewritten even when the press left the bet unchanged.
            text.text = $"Bet: ${REPOGambling.Instance.slotBet}K";

            if (SemiFunc.IsMultiplayer())
            {
                var view = slotMachine.GetComponent<PhotonView>();
                if (view != null)
                {
                    // Sent only to the other clients, because this client has already updated its
                    // own label above.
                    view.RPC("RPC_UpdateBetText", RpcTarget.Others, view.ViewID, REPOGambling.Instance.slotBet);
                }
            }
        }

        /// <summary>
        /// Rejection sampling: keeps rolling until the index is not the one for "7". If "7" is
        /// missing from the names, sevenIndex is -1 and the first roll is kept.
        /// </summary>
        private static int GetRandomNonSevenIndex(string[] fruitNames)
        {
            int sevenIndex = Array.IndexOf(fruitNames, "7");
            int index;
            do
            {
                index = UnityEngine.Random.Range(0, fruitNames.Length);
            } while (index == sevenIndex);
            return index;
        }

        /// <summary>
        /// Fisher–Yates shuffle: position i swaps with a uniform pick from i to the end, since int
        /// Range excludes its upper bound. Every order of the three values is equally likely, so
        /// patterns built in a fixed order land on random reels.
        /// </summary>
        private static void ShuffleResults(int[] results)
        {
            for (int i = 0; i < results.Length; i++)
            {
                int swapIndex = UnityEngine.Random.Range(i, results.Length);
                (results[i], results[swapIndex]) = (results[swapIndex], results[i]);
            }
        }

        /// <summary>
        /// Writes a winning pattern of the requested type into results and then shuffles it, so the
        /// distinct value of a pair can end up on any reel.
        /// </summary>
        private static void ApplyForcedWinResult(int[] results, Transform[] rolls, string[] fruitNames, SlotForceWinType winType)
        {
            // Mark missing rolls with a placeholder value
            for (int i = 0; i < results.Length; i++)
            {
                if (rolls[i] == null)
                {
                    results[i] = -1;
                }
            }

            int strawberryIndex = Array.IndexOf(fruitNames, "Strawberry");
            int sevenIndex = Array.IndexOf(fruitNames, "7");
            int targetIndex = GetForcedIndexForWinType(winType, fruitNames);

            switch (winType)
            {
                // Any7: one 7 and two non-7 fruits. The two others may match each other; for
                // example, 7, Spade, Spade pays as Two Match in SpinAndStop, because Two Match is
                // checked before Any 7.
                case SlotForceWinType.Any7:
                    results[0] = sevenIndex;
                    results[1] = GetRandomNonSevenIndex(fruitNames);
                    results[2] = GetRandomNonSevenIndex(fruitNames);
                    break;
                // TwoMatch: a non-7 pair plus a different third fruit, which may be a 7. Whenever
                // a Strawberry is among the three, including a Strawberry pair, SpinAndStop pays
                // Two Match + Strawberry instead.
                case SlotForceWinType.TwoMatch:
                    int twinA = GetRandomNonSevenIndex(fruitNames);
                    int twinB;
                    do
                    {
                        twinB = UnityEngine.Random.Range(0, fruitNames.Length);
                    } while (twinB == twinA);
                    results[0] = twinA;
                    results[1] = twinA;
                    results[2] = twinB;
                    break;
                // TwoMatchStrawberry: a pair of a fruit that is neither Strawberry nor 7, plus one
                // Strawberry, for example Cherry, Cherry, Strawberry.
                case SlotForceWinType.TwoMatchStrawberry:
                    int twoMatchStrawberry;
                    do
                    {
                        twoMatchStrawberry = UnityEngine.Random.Range(0, fruitNames.Length);
                    } while (twoMatchStrawberry == strawberryIndex || twoMatchStrawberry == sevenIndex);

                    results[0] = twoMatchStrawberry;
                    results[1] = twoMatchStrawberry;
                    results[2] = strawberryIndex;
                    break;
                // Any: three of a kind of a random fruit, the 7 included, so this type can produce
                // a Jackpot.
                case SlotForceWinType.Any:
                    int allMatchVal = UnityEngine.Random.Range(0, fruitNames.Length);
                    results[0] = allMatchVal;
                    results[1] = allMatchVal;
                    results[2] = allMatchVal;
                    break;
                // Single-symbol types get three of the index from GetForcedIndexForWinType; an
                // unrecognized type gets three of a random fruit.
                default:
                    results[0] = targetIndex;
                    results[1] = targetIndex;
                    results[2] = targetIndex;
                    break;
            }

            ShuffleResults(results);
        }

        /// <summary>
        /// Gives each present reel a random X angle every frame for 6.38 s, then starts a 0.1 s
        /// eased stop per reel toward its result angle and waits that long. The payout is computed
        /// from results, not from where the reels ended up. The highest matching win type picks a
        /// multiplier, which is multiplied by slotBet and rounded; the method then adds the payout,
        /// plays the jackpot, win or loss sound, may throw grenades, and finally clears IsSpinning.
        /// </summary>
        public static IEnumerator SpinAndStop(Transform[] rolls, int[] results, float[][] reelFruitAngles, string[] fruitNames, AudioSource audio, SlotMachineState state, Transform nadeOrigin)
        {
            float spinDuration = 6.38f; // How long to spin
            float stopDuration = 0.1f;  // How long to snap in

            float elapsed = 0f;

            // The special combo is exactly one Cherry and two Spades in any order. Its grenades
            // come on top of the normal payout, which for this pattern is Two Match.
            bool isSpecialCombo = results.Count(r => r >= 0 && fruitNames[r] == "Cherry") == 1 && results.Count(r => r >= 0 && fruitNames[r] == "Spade") == 2;

            if (SemiFunc.IsMultiplayer())
            {
                // The PhotonView is found on the first reel's parent, so in multiplayer reel 0
                // must exist and sit directly under the machine object.
                var view = rolls[0].transform.parent.GetComponent<PhotonView>();
                view.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Spin);
            }
            else
            {
                if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.Spin));
            }

            while (elapsed < spinDuration)
            {
                foreach (var roll in rolls)
                {
                    if (roll == null)
                    {
                        continue; // Skip if the roll is null (not found in the scene)
                    }
                    float rand = UnityEngine.Random.Range(0f, 360f); // degrees to spin in X
                    // Y stays at 270 while X gets a fresh random angle every frame, which makes
                    // the reel look as if it spins fast; SmoothSpinRoll later eases the same X
                    // axis.
                    roll.localEulerAngles = new Vector3(rand, 270f, 0f);
                }

                elapsed += Time.deltaTime;
                yield return null; // Wait for next frame
            }

            // Now smoothly stop each roll at its target fruit angle
            var spinCoroutines = new IEnumerator[rolls.Length];
            for (int i = 0; i < rolls.Length; i++)
            {
                if (rolls[i] == null)
                {
                    Debug.LogWarning($"[REPOGambling] Reel {i} transform is null.");
                    continue; // Skip if reel is missing
                }

                if (results[i] < 0 || results[i] >= fruitNames.Length)
                {
                    Debug.LogWarning($"[REPOGambling] Reel {i} has invalid result index: {results[i]}");
                    continue; // Skip if result index is invalid
                }

                // Looks up the stop angle for this reel and its fruit; for example, a reel showing
                // Cherry (index 4) stops at -330.
                float targetAngle = reelFruitAngles[i][results[i]];
                spinCoroutines[i] = SmoothSpinRoll(rolls[i], targetAngle, stopDuration);
            }

            // Start all smooth stopping
            for (int i = 0; i < spinCoroutines.Length; i++)
            {
                if (spinCoroutines[i] != null)
                {
                    REPOGambling.Instance.StartCoroutine(spinCoroutines[i]);
                }
            }

            // Waits as long as each stop animation lasts before logging the reels' angles.
            yield return new WaitForSeconds(stopDuration);

            // Debug logs for final stop
            for (int i = 0; i < rolls.Length; i++)
            {
                if (rolls[i] == null || results[i] < 0 || results[i] >= fruitNames.Length)
                {
                    Debug.LogWarning($"[REPOGambling] Reel {i}: invalid result {results[i]}");
                    continue;
                }

                Debug.Log($"[REPOGambling] Reel {i} stopped. " +
                          $"Programmed Fruit={fruitNames[results[i]]}, " +
                          $"Programmed Angle={reelFruitAngles[i][results[i]]}, " +
                          $"Actual LocalEuler={rolls[i].localEulerAngles}");
            }

            // Resolve payout
            bool validResults = results.All(r => r >= 0 && r < fruitNames.Length);
            bool allMatch = validResults && results.All(r => r == results[0]);
            int sevenIndex = Array.IndexOf(fruitNames, "7");
            int strawberryIndex = Array.IndexOf(fruitNames, "Strawberry");
            int sevenCount = validResults ? results.Count(r => r == sevenIndex) : 0;
            bool anySeven = sevenCount >= 1;
            var groups = validResults
                ? results.GroupBy(r => r).ToDictionary(g => g.Key, g => g.Count())
                : new Dictionary<int, int>();
            bool anyTwoMatch = validResults && groups.Any(g => g.Value == 2);
            bool anyTwoMatchPlusStrawberry = anyTwoMatch && strawberryIndex >= 0 && results.Contains(strawberryIndex);

            bool jackpot = allMatch && fruitNames[results[0]] == "7";
            bool cloveMatch = allMatch && fruitNames[results[0]] == "Clove";
            bool spadeMatch = allMatch && fruitNames[results[0]] == "Spade";
            bool cherryMatch = allMatch && fruitNames[results[0]] == "Cherry";
            bool berryMatch = allMatch && fruitNames[results[0]] == "Strawberry";

            float multiplier = 0f;
            string winType = "Loss";

            // Win types are checked from most to least specific and only the first true one pays.
            // For example, 7, 7, 7 is a Jackpot even though it also contains a 7, and Strawberry,
            // Strawberry, Cherry gets the two-match multiplier plus 1.
            if (jackpot)
            {
                multiplier = REPOGambling.Instance.slotRewardJackpotMultiplier.Value;
                winType = "Jackpot";
            }
            else if (cherryMatch)
            {
                multiplier = REPOGambling.Instance.slotRewardCherryMatchMultiplier.Value;
                winType = "Cherry Match";
            }
            else if (berryMatch)
            {
                multiplier = REPOGambling.Instance.slotRewardBerryMatchMultiplier.Value;
                winType = "Strawberry Match";
            }
            else if (spadeMatch)
            {
                multiplier = REPOGambling.Instance.slotRewardSpadeMatchMultiplier.Value;
                winType = "Spade Match";
            }
            else if (cloveMatch)
            {
                multiplier = REPOGambling.Instance.slotRewardCloveMatchMultiplier.Value;
                winType = "Clove Match";
            }
            else if (anyTwoMatchPlusStrawberry)
            {
                multiplier = REPOGambling.Instance.slotRewardTwoMatchMultiplier.Value + 1;
                winType = "Two Match + Strawberry";
            }
            else if (anyTwoMatch)
            {
                multiplier = REPOGambling.Instance.slotRewardTwoMatchMultiplier.Value;
                winType = "Two Match";
            }
            else if (anySeven)
            {
                multiplier = REPOGambling.Instance.slotRewardAny7Multiplier.Value;
                winType = "Any 7";
            }

            Debug.Log($"[REPOGambling] Slot payout check: WinType={winType}, " +
                      $"Multiplier={multiplier}, " +
                      $"AnySeven={anySeven}, " +
                      $"AnyTwoMatch={anyTwoMatch}, " +
                      $"TwoMatchPlusStrawberry={anyTwoMatchPlusStrawberry}");

            // Example: a multiplier of 1.5 with slotBet 3 gives RoundToInt(4.5) = 4, because
            // halves round to the even integer. A Loss multiplier of 0 pays 0 and takes the loss
            // branch.
            int payout = Mathf.RoundToInt(multiplier * REPOGambling.Instance.slotBet);

            // The grenades come from the machine that owns this state, found through its "Nade
            // Origin" child.
            if (isSpecialCombo)
            {
                SpecialPrize(state.transform);
            }

            if (payout > 0)
            {
                // The payout is added to run currency on the client that runs this coroutine.
                SemiFunc.StatSetRunCurrency(SemiFunc.StatGetRunCurrency() + payout);
                if (jackpot)
                {

                    try
                    {
                        // A chat failure is caught and logged, so the jackpot sound and the unlock
                        // below still run.
                        ChatManager.instance.PossessChatScheduleStart();
                        ChatManager.instance.PossessChat(ChatManager.PossessChatID.EnemyTumbler, $"Jackpot {payout}k from the slots!", 2f, Color.yellow, 0f, true, ChatManager.VoicelineType.Talk);
                        ChatManager.instance.PossessChatScheduleEnd();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning($"[REPOGambling] Failed to show jackpot chat message: {ex}");
                    }

                    if (SemiFunc.IsMultiplayer())
                    {
                        var view = rolls[0].transform.parent.GetComponent<PhotonView>();
                        view.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Jackpot);
                    }
                    else
                    {
                        if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.Jackpot));
                    }
                }
                else
                {
                    if (SemiFunc.IsMultiplayer())
                    {
                        var view = rolls[0].transform.parent.GetComponent<PhotonView>();
                        view.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Win);
                    }
                    else
                    {
                       if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.Win));
                    }
                }
            }
            else
            {
                if (SemiFunc.IsMultiplayer())
                {
                    var view = rolls[0].transform.parent.GetComponent<PhotonView>();
                    view.RPC("RPC_PlaySound", RpcTarget.All, (int)GamblingSound.Loss);
                }
                else
                {
                    if (audio != null) audio.PlayOneShot(REPOGambling.Instance.GetClip(GamblingSound.Loss));
                }
            }

            // The machine unlocks only after the payout, so bet presses up to this point still
            // count toward cheaterCount.
            state.IsSpinning = false;
        }

        /// <summary>
        /// Eases a reel's X angle from its current value to targetX over duration using SmoothStep,
        /// taking the shorter way round. Example: a reel at 350 becomes -10; the target -255 is
        /// below -190, so it becomes 105, and the reel turns +115 degrees instead of -245. The last
        /// line snaps to the raw target, which is the same orientation.
        /// </summary>
        private static IEnumerator SmoothSpinRoll(Transform roll, float targetX, float duration)
        {
            Vector3 start = roll.localEulerAngles;

            // Correct starting X if needed
            float startX = start.x;
            if (startX > 180f)
            {
                startX -= 360f;
            }

            // Normalize ending target too
            float endX = targetX;
            if (endX < startX - 180f)
            {
                endX += 360f;
            }
            if (endX > startX + 180f)
            {
                endX -= 360f;
            }

            float time = 0f;
            while (time < duration)
            {
                time += Time.deltaTime;
                // Clamp01 makes the last frame of the loop reach endX exactly even when time
                // overshoots duration.
                float t = Mathf.Clamp01(time / duration);
                float eased = Mathf.SmoothStep(0f, 1f, t);
                float currentX = Mathf.Lerp(startX, endX, eased);
                roll.localEulerAngles = new Vector3(currentX, 270f, 0f);
                yield return null;
            }

            // Final snap to cleanly normalized target
            roll.localEulerAngles = new Vector3(targetX, 270f, 0f);
            Debug.Log($"[REPOGambling] Final snapped reel angle to X={targetX}, Unity Euler={roll.localEulerAngles}");
        }

        /// <summary>
        /// Spawns five explosive grenades above the machine's Nade Origin, at 0.2, 0.4, 0.6, 0.8
        /// and 1.0 units along its up axis. Each gets a random impulse of strength 1 to 3 and has
        /// its tick started 0.1 s later. In multiplayer they are created as Photon room objects,
        /// which PUN lets only the master client create.
        /// </summary>
        private static void SpecialPrize(Transform machineParent)
        {
            Transform nadeOrigin = machineParent.Find("Nade Origin");
            if (nadeOrigin == null)
            {
                Debug.LogWarning("[REPOGambling] SpecialPrize: 'Nade Origin' not found for machine: " + machineParent.name);
                return;
            }

            for (int i = 0; i < 5; i++)
            {
                Vector3 offset = nadeOrigin.up * (0.2f + 0.2f * i);
                Vector3 spawnPos = nadeOrigin.position + offset;

                GameObject nade;

                if (SemiFunc.IsMultiplayer())
                {
                    nade = PhotonNetwork.InstantiateRoomObject("Items/Item Grenade Explosive", spawnPos, Quaternion.identity);
                }
                else
                {
                    var prefab = Resources.Load<GameObject>("Items/Item Grenade Explosive");
                    nade = UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity);
                }

                Rigidbody rb = nade.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    // The direction is up plus a random unit vector, so its component along the
                    // origin's up axis is 1 plus a value in [-1, 1] and the push never points
                    // below that origin's horizontal plane.
                    Vector3 forceDir = (nadeOrigin.up + UnityEngine.Random.onUnitSphere).normalized;
                    float forceStrength = UnityEngine.Random.Range(1f, 3f);
                    rb.AddForce(forceDir * forceStrength, ForceMode.Impulse);
                }
                REPOGambling.Instance.StartCoroutine(StartGrenadeTickDelayed(nade));
            }
        }

        /// <summary>
        /// Spawns one surplus valuable 0.4 units above Nade Origin: bag type 0 is big, 1 is medium
        /// and 2 is small, and any other value falls back to small with a warning. It gets the same
        /// random impulse as the grenades.
        /// </summary>
        private static void BagPrize(Transform machineParent, int bagType)
        {
            Transform nadeOrigin = machineParent.Find("Nade Origin");
            if (nadeOrigin == null)
            {
                Debug.LogWarning("[REPOGambling] BagPrize: 'Nade Origin' not found for machine: " + machineParent.name);
                return;
            }
            Vector3 offset = nadeOrigin.up * 0.4f;
            Vector3 spawnPos = nadeOrigin.position + offset;
            GameObject prizeBag;
            string prizeBagPath;
            switch (bagType)
            {
                case 0:
                    prizeBagPath = "Valuables/Surplus Valuable - Big";
                    break;
                case 1:
                    prizeBagPath = "Valuables/Surplus Valuable - Medium";
                    break;
                case 2:
                    prizeBagPath = "Valuables/Surplus Valuable - Small";
                    break;
                default:
                    prizeBagPath = "Valuables/Surplus Valuable - Small";
                    Debug.LogWarning("[REPOGambling] BagPrize tried to spawn a bag type that doesn't exist, defaulting to small as a result. Likely an error.");
                    break;
            }
            if (SemiFunc.IsMultiplayer())
            {
                prizeBag = PhotonNetwork.InstantiateRoomObject(prizeBagPath, spawnPos, Quaternion.identity);
            }
            else
            {
                var prefab = Resources.Load<GameObject>(prizeBagPath);
                prizeBag = UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity);
            }

            Rigidbody rb = prizeBag.GetComponent<Rigidbody>();
            if (rb != null)
            {
                Vector3 forceDir = (nadeOrigin.up + UnityEngine.Random.onUnitSphere).normalized;
                float forceStrength = UnityEngine.Random.Range(1f, 3f);
                rb.AddForce(forceDir * forceStrength, ForceMode.Impulse);
            }
        }

        /// <summary>
        /// Waits 0.1 s after spawning, then marks the grenade as spawned and calls TickStart; an
        /// object without an ItemGrenade component is left alone.
        /// </summary>
        private static IEnumerator StartGrenadeTickDelayed(GameObject nade)
        {
            yield return new WaitForSeconds(0.1f); // Delay until physics has started

            ItemGrenade grenade = nade.GetComponent<ItemGrenade>();
            if (grenade != null)
            {
                grenade.isSpawnedGrenade = true;
                grenade.TickStart();
            }
        }
        /// <summary>
        /// Zeroes the jackpot spin counter that SpinWheel increments; the Jackpot prize calls this
        /// after paying out.
        /// </summary>
        public static void ResetSpinCount()
        {
            spinTimes = 0;
        }
    }
}
