// Stand-in for EasyTouch: touches go to the UI or to the game. The game switches UI
// compatibility on while a window is open; there are no gestures without a touch screen.
public class Gesture
{
}

public static class EasyTouch
{
    static bool uiCompatibility = true;

    public static void SetUICompatibily(bool value)
    {
        uiCompatibility = value;
    }
}
