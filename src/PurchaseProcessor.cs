/*
 * Keeps a count of each store product bought, loaded from the save in SetUp and raised by
 * PurchaseManager's purchase and restore events. A finished purchase is also written back to the
 * save by product type, and energy packs refresh fireflies and fire UpdateEnergy_Event.
 * GetBoughtAmount reads the counts through the PurchItem name, so enum names must match product
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum PurchItem {
    Worlds, Unlock, World1, World2, World3, World4, World5, FFEnergyPack6, FFEnergyPack18, FFEnergyPack50, FFEnergyPack108, FFEnergyPack255, FFEnergyPack551
}

public static class PurchaseProcessor {

    /// <summary>
    /// Product id to times bought.
    /// </summary>
    private static Dictionary<string, int> _items = new Dictionary<string, int>();
    public static bool isAnyPurch { get { return _items.Values.Any(el => el > 0); } }

    private static Dictionary<PurchItem, string> _names;

    public static Action UpdateEnergy_Event;

    public static void SetUp() {
        PurchaseManager.PurchchaseDone_Event += PurchchaseDoneHandler;
        PurchaseManager.RestorUnlock_Event += PurchchaseRestoreHandler;

        // Branch order matters: FFEnergyPack is tested before the F rule, and Worlds before World.
        // Unlock always starts at 0, and other ids containing an F are skipped and get no entry.
        foreach (var m in PurchaseManager.purchaseItems.Keys) {
            int vak = 0;
            if (m.Contains("FFEnergyPack")) {
                vak = SaveManager.GetBoughtFlies(m);
            } else if (m.Contains("Unlock")) {
                vak = 0; //unload all bought false
            } else if (m.Contains("Worlds")) {
                vak = SaveManager.GetWorldsBought() ? 1 : 0;
            } else {
                if (m.Contains("F")) {
                    continue;
                }
                if (m.Contains("World")) {
                    // The world digit is the last character of the id, made zero-based like the
                    // writers: "World3" reads slot 2.
                    vak = SaveManager.GetBoughtStatus(int.Parse(m[m.Length - 1].ToString()) - 1) == PlayerProfile.BuyState.BOUGHT ? 1 : 0;
                }
            }

            // Add throws on an existing key, so SetUp runs only once.
            _items.Add(m, vak);
        }

        var names = Enum.GetValues(typeof(PurchItem));
        _names = new Dictionary<PurchItem, string>(names.Length);
        foreach (PurchItem m in names) {
            _names.Add(m, m.ToString());
        }
    }

    public static void Terminate() {
        PurchaseManager.PurchchaseDone_Event -= PurchchaseDoneHandler;
        PurchaseManager.RestorUnlock_Event -= PurchchaseRestoreHandler;
    }

    public static int GetBoughtAmount(PurchItem name) {
        // Throws if the enum's name is not a registered product id.
        return _items[_names[name]];
    }

    /// <summary>
    /// Restores raise the counts in memory only; nothing is saved here.
    /// </summary>
    private static void PurchchaseRestoreHandler(List<string> list) {
        foreach (var itm in list) {
            _items[itm]++;
        }
    }

    private static void PurchchaseDoneHandler(string itemName) {
        _items[itemName]++;

        if (itemName.Contains("FFEnergyPack")) {
            
            SaveManager.SaveBoughtFlies(itemName, _items[itemName]);
            FireflyManager.SetFireflyAvailable();
            SoundManager.PlaySound("FFBuy", false);

            if (UpdateEnergy_Event != null) {
                UpdateEnergy_Event();
            }
        }else if (itemName == "Unlock") {
            SaveManager.SaveUnlockStatus();
        }else if (itemName == "Worlds") {
            SaveManager.SaveWorldsBought(true);
        }else if (itemName.Contains("World")) {
            // Index 5 is the digit after World, so World3 writes slot 2.
            SaveManager.SaveBoughtStatus(int.Parse(itemName[5].ToString()) - 1, PlayerProfile.BuyState.BOUGHT);
        }

    }
}
