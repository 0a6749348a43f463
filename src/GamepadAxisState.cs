/*
 * Holds a gamepad axis control together with its direction vector and press state, all set by the
 * constructor.
 */
using UnityEngine;

public class GamepadAxisState {

    public GamepadAxisState(GamepadAxisControl ctrl, Vector2 dir, GamepadPressState prs) {
        control = ctrl;
        direction = dir;
        pressed = prs;
    }
    public GamepadAxisControl control;
    public Vector2 direction;
    public GamepadPressState pressed;
}
