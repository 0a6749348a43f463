/*
 * Tracks the star controllers present in the current level and reports the count through
 * StarCountChanged_Event after each add or remove. A level scene start empties the list and sets
 * canSet again; DepricateSet turns canSet off until that next level start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StarsManager : NonScriptableSingleton<StarsManager> {

	#region Radialize
    public static Action<int> StarCountChanged_Event;
	#endregion
    
    List<StarController> _stars;
    bool _canSet = true;

    public StarsManager(){
        SceneLoader.StartScene_Event += SceneLoadHandler;
        _stars = new List<StarController>(3);
    }

    public static bool canSet { get { return NonScriptableSingleton<StarsManager>.instance._canSet; } }
    public static int StarsCount { get { return NonScriptableSingleton<StarsManager>.instance._stars.Count; } }

    public static StarController GetStar(int index) { return NonScriptableSingleton<StarsManager>.instance._stars[index]; }

    public static void DepricateSet() { NonScriptableSingleton<StarsManager>.instance._canSet = false; }

    public static void IncrementStarsCount(StarController star) { 
        NonScriptableSingleton<StarsManager>.instance._stars.Add(star);
        // Subscribers receive the count after the change, e.g. adding the third star passes 3.
        if (StarCountChanged_Event != null) { StarCountChanged_Event(NonScriptableSingleton<StarsManager>.instance._stars.Count); }
	} 

    public static void DecrementStarsCount(StarController star) { 
        // Removing a star not in the list leaves it unchanged but still fires the event with the
        // same count.
        NonScriptableSingleton<StarsManager>.instance._stars.Remove(star);
        if (StarCountChanged_Event != null) { StarCountChanged_Event(NonScriptableSingleton<StarsManager>.instance._stars.Count); }
    }

    void SceneLoadHandler(SceneType sceneType, SceneType prev) {
        if (sceneType == SceneType.LEVEL) {
            // Only level scenes reset the stars; other scene starts keep the list and flag.
            _stars.Clear();
            _canSet = true;
        }
    }
}
