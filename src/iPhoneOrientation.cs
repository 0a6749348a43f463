public enum iPhoneOrientation {
}
