/*
 * Hands out scene keys from a counter that wraps back to 1 after exceeding 1000000, so keys run
 * from 1 to 1000001.
 */
namespace ValroVo
{
    public class SceneManager : Singleton<SceneManager>
    {
        int mSceneKeyCount = 0;
        public int GenSceneKey()
        {
            return IncreaseKey();
        }
        int IncreaseKey()
        {
            if (mSceneKeyCount > 1000000)
            {
                mSceneKeyCount = 0;
            }
            mSceneKeyCount++;
            return mSceneKeyCount;
        }
    }
}
