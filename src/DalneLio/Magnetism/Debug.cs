namespace DalneLio.Magnetism
{
    /// <summary>
    /// The game's log. Messages and warnings are quiet while debug mode is off; errors always go
    /// through to the engine's log.
    /// </summary>
    public static class Debug
    {
        private static bool enableDebugMode = true;

        public static void SetEnableDebugMode(bool enable)
        {
            enableDebugMode = enable;
        }

        public static void Log(object message)
        {
            if (enableDebugMode)
            {
                UnityEngine.Debug.Log(message);
            }
        }

        public static void LogWarning(object message)
        {
            if (enableDebugMode)
            {
                UnityEngine.Debug.LogWarning(message);
            }
        }

        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
