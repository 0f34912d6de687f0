/*
 * Abstract base that stores the scene character a subclass drives each time its AI() is called.
 */
using ValroVo.SceneObj;

namespace ValroVo.AI
{
    public abstract class AIBase
    {
        protected SceneCharacter mCharacter;

        public AIBase(SceneCharacter character)
        {
            mCharacter = character;
        }

        public abstract void AI();

    }
}
