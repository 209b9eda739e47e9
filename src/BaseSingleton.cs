/// <summary>
/// Creates one shared T the first time instance is read, then returns that same object on every
/// later read.
/// </summary>
public abstract class BaseSingleton<T> where T : BaseSingleton<T>, new()
{
    private static T _instance;
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}
