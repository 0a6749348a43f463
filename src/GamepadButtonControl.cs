public enum GamepadButtonControl {
}
