public enum GamepadPressState {
}
