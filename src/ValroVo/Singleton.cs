/*
 * Lazily creates one shared T with new T() on the first read of Instance and returns that same
 * object after that.
 */
namespace ValroVo
{
    public class Singleton<T> where T : new()
    {
        private static T instance;
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
