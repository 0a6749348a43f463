/// <summary>
/// Static fields that hold device settings, with every settings string set to "PC", and the touch
/// input state read through iPhoneInput.
/// </summary>
public static class iPhoneSettings {
    public static bool screenCanDarken = true;
    public static string uniqueIdentifier = "PC";
    public static string name = "PC";
    public static string model = "PC";
    public static string systemName = "PC";
    public static string systemVersion = "PC";
}
public static class iPhoneInput
{
    public static iPhoneTouch[] touches;
    public static int touchCount;
    public static bool multiTouchEnabled;
    public static iPhoneOrientation orientation;

    public static iPhoneTouch GetTouch(int index) => touches[0];
}
