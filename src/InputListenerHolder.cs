/*
 * Holds an InputListener set in the inspector and logs an error on Awake when it is unassigned.
 */
using UnityEngine;

public class InputListenerHolder : MonoBehaviour {

    public InputListener listener;

    void Awake() {
        if (listener == null)
            Debug.LogError("Invalid input listener");
    }
}
