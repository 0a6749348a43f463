/*
 * Unity component built on SingleScript that holds inspector-set settings and exposes the test
 * flag and the game-mode override value as read-only properties.
 */
using UnityEngine;

public class WelrabexIAP : SingleScript<WelrabexIAP> {
    [SerializeField] private bool test;
    [SerializeField] private int debugOverrideGameModeValue;

    [SerializeField] private string keyORF = string.Empty;
    [SerializeField] private string keySFR = string.Empty;

    public bool Test {
        get { return test; }
    }

    /// <summary>
    /// Because there is only a getter, other code can read the inspector value at runtime but
    /// cannot change it.
    /// </summary>
    public int DebugOverrideGameModeValue {
        get { return debugOverrideGameModeValue; }
    }

    public void Start() {
    }

    private void OnApplicationFocus(bool hasFocus) {
    }

    protected override void OnApplicationQuit() {
    }
}
