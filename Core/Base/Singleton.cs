namespace Core
{
    /// <summary>
    /// One lazily made instance, reachable as Instance or sharedInstance (the same object).
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance => _instance ??= new T();
        public static T sharedInstance => Instance;
    }
}
