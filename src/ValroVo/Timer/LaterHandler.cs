/*
 * Pooled callback entry with a lookup key; Clear drops the delegate and arguments, so a later Run
 * does nothing.
 */
namespace ValroVo.Timer
{
    public class LaterHandler
    {
        public uint key;
        public delITimerHander method;
        public object[] args;
        
        public void Clear()
        {
            method = null;
            args = null;
        }
        
        public void Run()
        {
            if (method == null)
            {
                return;
            }

            method(args);
        }
    }
}
