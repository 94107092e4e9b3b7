/*
 * Holds the game's signals as static fields, so any code can reach the same instance of each one
 * without holding a reference to another object. The type arguments of each signal give its
 * payload, such as a map index, a PlayMode, a touch position with its Gesture, or a bool together
 * with a float.
 */
using UnityEngine;

namespace DalneLio.Magnetism {
  public class SignalManager {
    public static Signal<int> SlideMapSignal = new Signal<int>();
    public static Signal<int> TouchMapIndexSignal = new Signal<int>();
    public static Signal<PlayMode> ExChangeModeSignal = new Signal<PlayMode>();
    public static Signal<int> EnterMapSignal = new Signal<int>();
    public static Signal CaptureFinishSignal = new Signal();
    public static Signal<int> ChangeMoneyNumSignal = new Signal<int>();
    public static Signal<int> ChangeHealthNumSignal = new Signal<int>();
    public static Signal<int> UnblockMapSignal = new Signal<int>();
    public static Signal DataLoadedSignal = new Signal();
    public static Signal<int> MenuPopUpSignal = new Signal<int>();
    /// <summary>
    /// Carries both the touch position and the Gesture, so a handler gets the two values from one
    /// dispatch.
    /// </summary>
    public static Signal<Vector3, Gesture> SectionTouchSignal = new Signal<Vector3, Gesture>();
    public static Signal EndCountStartSignal = new Signal();
    public static Signal EndCountCancelSignal = new Signal();
    public static Signal EndCountFinishSignal = new Signal();
    public static Signal WinGameSignal = new Signal();
    public static Signal LoseGameSignal = new Signal();
    public static Signal<bool> InvincibleSignal = new Signal<bool>();
    public static Signal<bool, float> LightChangeSignal = new Signal<bool, float>();
    public static Signal RefreshMissionSignal = new Signal();
  }
}
