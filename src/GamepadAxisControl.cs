public enum GamepadAxisControl {
}
