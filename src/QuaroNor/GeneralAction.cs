using System;

namespace QuaroNor
{
    /// <summary>
    /// An asynchronous task for ActionQueue; it must call onComplete exactly once.
    /// </summary>
    public interface GeneralAction
    {
        void start(Action onComplete);
    }
}
