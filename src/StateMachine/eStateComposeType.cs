/*
 * Marks a state as a plain state, a sub state or a composing parent.
 */
namespace StateMachine
{
    public enum eStateComposeType
    {
        Normal = 0,         //默认状态
        Sub = 1,            //子状态
        Compose = 2,        //父状态
    }
}
