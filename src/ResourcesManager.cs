/*
 * Swaps textures and materials on shared materials as scenes change: tree textures and per-world
 * lightmaps for the menu, and a level-object atlas plus two background materials for levels. Two
 * scene-start events from SceneLoader drive it. The first handler drops what the scene being left
 * used, and the second loads what the new scene needs. Lightmap choice follows each world's
 * availability and completed-level count from PlayerProfile. SetCSLightmap overrides that choice
 * for a world just completed.
 */
using UnityEngine;

public class ResourcesManager : SingleScript<ResourcesManager> {

    public Material[] worldMaterials;
    public Material[] levelObjectMaterials;
    public Material background { get; private set; }
    public Material background2 { get; private set; }
    public AudioClip Epic;
    public AudioClip Embient;

    void Awake() {
        InitialiseInstance();
        SceneLoader.StartScene_Event += SceneLoadHandler;
        SceneLoader.StartScene2_Event += SceneLoad2Handler;
    }

    public void Load() {
        LoadTreeTex();
        UpdateLigthmap();
    }

    public void LoadAtlases() {
        // The atlas is chosen by the current level's Key, and every level-object material gets the
        // same texture; if nothing loads, the as-cast yields null and the materials lose their
        // texture.
        Texture atlas = Resources.Load("Textures/LevObjAtl/loa_" + PlayerProfile.currentLevel.Key) as Texture;
        for (int i = 0; i < levelObjectMaterials.Length; i++) {
            levelObjectMaterials[i].SetTexture("_MainTex", atlas);
        }
    }

    public void UnloadAtlases() {
        for (int i = 0; i < levelObjectMaterials.Length; i++) {
            levelObjectMaterials[i].SetTexture("_MainTex", null);
        }
    }

    public void LoadBacks() {
        string worldName = "W" + (PlayerProfile.currentLevel.Key + 1);
        // Loads only when one is missing, so repeated calls keep the current backs until
        // UnloadBacks; Key 0 gives "W1" and "W1_2".
        if (background == null || background2 == null) {
            background = Resources.Load("Materials/Backs/" + worldName) as Material;
            background2 = Resources.Load("Materials/Backs/" + worldName + "_2") as Material;
        }
    }

    public void UnloadBacks() {
        background = null;
        background2 = null;
    }

    public void LoadTreeTex() {
        // worldMaterials needs at least WORLDS_AMOUNT entries; material i gets "Textures/Trees/i".
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
            worldMaterials[i].SetTexture("_MainTex", Resources.Load("Textures/Trees/" + i) as Texture);
        }
    } 

    public void UnloadTreeTex() {
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
            worldMaterials[i].SetTexture("_MainTex", null);
        }
    }

    public void UpdateLigthmap() {
        // Paths for all worlds are built first and applied in a second loop, so a later world can
        // overwrite an earlier world's entry before anything loads.
        string[] LToLoad = new string[PlayerProfile.WORLDS_AMOUNT];
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
            if (PlayerProfile.IsWorldAvailable(i)) {
                // for many worlds
                int curLigthLevel = PlayerProfile.GetCompletedLevelsForWorld(i).Length;
                // Partial progress picks frame count minus one, e.g. world index 0 with 3
                // completed levels loads "Textures/Shadows/w1/2".
                if (curLigthLevel < PlayerProfile.LEVEL_PER_WORLD_AMOUNT) {
                    if (curLigthLevel > 0) {
                        LToLoad[i] = "Textures/Shadows/w" + (i + 1) + "/" + (curLigthLevel - 1);
                        // While the third world is partly done, the second world's entry, already
                        // filled earlier in the loop, is replaced: 2 completed gives "w2/full_1",
                        // 4 or more gives "w2/full_2".
                        if (i == 2) {
                            if (curLigthLevel < 4) {
                                LToLoad[1] = "Textures/Shadows/w2/full_" + (curLigthLevel - 1);
                            }
                            else {
                                LToLoad[1] = "Textures/Shadows/w2/full_2";
                            }
                        }

                    }
                    else {
                        // Available but with nothing completed.
                        LToLoad[i] = "Textures/Shadows/w" + (i + 1) + "/avail";
                    }
                }
                else if (PlayerProfile.IsWorldFull(i)) {
                    LToLoad[i] = "Textures/Shadows/w" + (i + 1) + "/full";
                    if (i > 0)
                        LToLoad[i - 1] = "Textures/Shadows/w" + i + "/full_w" + (i + 1);
                }
                else {
                    // The count reached the per-world limit but IsWorldFull is false, so the same
                    // frame rule as partial progress applies.
                    LToLoad[i] = "Textures/Shadows/w" + (i + 1) + "/" + (curLigthLevel - 1);
                }
            }
            else {
                LToLoad[i] = "Textures/Shadows/w" + (i + 1) + "/unavail";
            }
        }

        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
            worldMaterials[i].SetTexture("_LightMap", Resources.Load(LToLoad[i]) as Texture);
        }
    }

    public void UnloadLightmap() {
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
            worldMaterials[i].SetTexture("_LightMap", null);
        }
    }

    public void SetCSLightmap(int completedWorld) {
        // Loads fixed frame 24 of the completed world; when its index is below 5, the next world
        // is shown as unavailable.
        string lightmap2Load = "Textures/Shadows/w" + (completedWorld + 1) + "/" + (24);
        worldMaterials[completedWorld].SetTexture("_LightMap", Resources.Load(lightmap2Load) as Texture);
        if (completedWorld < 5) {
            lightmap2Load = "Textures/Shadows/w" + (completedWorld + 2) + "/unavail";
            worldMaterials[completedWorld + 1].SetTexture("_LightMap", Resources.Load(lightmap2Load) as Texture);
        }

    }

    /// <summary>
    /// Entering a level from another scene drops menu textures, and returning from a level to the
    /// menu drops backs and atlases; level-to-level keeps everything.
    /// </summary>
    void SceneLoadHandler(SceneType scene, SceneType prev) {
        if (scene == SceneType.LEVEL) {
            if (prev != SceneType.LEVEL) {
                UnloadTreeTex();
                UnloadLightmap();
            }
        }
        else if (scene == SceneType.MENU && prev == SceneType.LEVEL) {
            UnloadBacks();
            UnloadAtlases();
        }
    }

    void SceneLoad2Handler(SceneType scene, SceneType prev) {
        if (scene == SceneType.LEVEL) {
            if (prev != SceneType.LEVEL) {
                LoadAtlases();
                LoadBacks();
            }
        } else {
            if (scene == SceneType.MENU) {
                LoadTreeTex();
                // Lightmaps are refreshed on menu entry unless CSCompleteWorld.worldCompleted
                // equals OpenWorld.MOVE_N_OPEN.
                if (CSCompleteWorld.worldCompleted != OpenWorld.MOVE_N_OPEN) {
                    UpdateLigthmap();
                }
            }
        }
    }
}
