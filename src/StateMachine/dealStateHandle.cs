/*
 * Declares enter, execute and exit callbacks, each receiving the state's name.
 */
namespace StateMachine
{
    public delegate void dealStateEnterHandle(string stateName);
    public delegate void dealStateExcuteHandle(string stateName);
    public delegate void dealStateExitHandle(string stateName);
}
