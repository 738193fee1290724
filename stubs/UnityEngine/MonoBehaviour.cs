// Stand-in for the Unity engine's MonoBehaviour: coroutines, Invoke, and messages (Awake, Start, Update ...) found by
// name, private ones and those of base classes included, as Unity finds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(Messages.Call(this, methodName, null) as IEnumerator);
        public void StopCoroutine(Coroutine co) { if (co != null) co.Stop(); }
        public void StopCoroutine(string methodName)
        {
            // Matches any coroutine whose root enumerator's type name contains the method name in
            // angle brackets, so it also stops coroutines started from an IEnumerator. Unity's
            // string overload stops only those started by name. Enumerators nested by a yield are
            // not checked.
            foreach (Coroutine co in coroutines.ToArray()) if (co.Root.GetType().Name.Contains("<" + methodName + ">")) co.Stop();
        }
        public void StopAllCoroutines() { foreach (Coroutine co in coroutines.ToArray()) co.Stop(); }

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>A running coroutine: a stack of enumerators, resumed by the engine's frame loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator Root;
        internal bool done;
        internal object waitingOn;
        internal float resumeAt;
        internal int readyFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; Root = routine; stack.Push(routine);
        }

        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        /// <summary>Whether what the coroutine last yielded lets it go on now (phase: 0 after Update, 1 end of frame).</summary>
        internal bool Ready(int phase)
        {
            if (done) return false;
            switch (waitingOn)
            {
                case null: return phase == 0 && Engine.frameCount > readyFrame;
                case WaitForSeconds w: return phase == 0 && Time.time >= resumeAt;
                case WaitForEndOfFrame _: return phase == 1;
                case Coroutine c: return phase == 0 && c.done;
                case AsyncOperation op: return phase == 0 && op.isDone;
                default: return phase == 0 && Engine.frameCount > readyFrame;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false; stack.Clear();
                }
                if (!more)
                {
                    if (stack.Count > 0) stack.Pop();
                    if (stack.Count == 0) { done = true; owner.coroutines.Remove(this); return; }
                    continue; // the enclosing enumerator goes on in the same frame
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = y;
                readyFrame = Engine.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                else if (y is AsyncOperation op) op.Started();
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneCheck;
        bool finished;
        public virtual bool isDone { get { if (!finished && doneCheck != null && doneCheck()) Finish(); return finished; } }
        public event Action<AsyncOperation> completed;
        internal virtual void Started() { }
        internal void Finish()
        {
            if (finished) return;
            finished = true;
            completed?.Invoke(this);
        }
    }
}
