// Stand-in for Unity's coroutine types (the engine can't be had here): Coroutine, yield instructions and
// AsyncOperation. A coroutine runs to its first yield at once and resumes as Unity resumes it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Holds only isDone, which Complete sets; Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event, and none of these exist here.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal void Complete()
        {
            isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Other
        }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Kind;
        internal object m_WaitingOn;
        private int m_ResumeFrame;
        private float m_ResumeTime;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
        }

        internal bool IsReady()
        {
            switch (m_Kind)
            {
                case Wait.NextFrame:
                    return m_ResumeFrame <= Time.frameCount;
                case Wait.Seconds:
                    return m_ResumeTime <= Time.time;
                case Wait.Other:
                    return IsDone(m_WaitingOn);
                // An EndOfFrame wait lands here and is never reported ready, whereas Unity resumes
                // a coroutine that yields WaitForEndOfFrame once the current frame has finished
                // rendering.
                default:
                    return false;
            }
        }

        private static bool IsDone(object waitingOn)
        {
            switch (waitingOn)
            {
                case Coroutine c:
                    return c.m_Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Runs the coroutine until its next yield that has to wait.</summary>
        internal void Advance()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    m_Done = true;
                    Engine.LogException(e);
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                        m_Done = true;
                    continue;
                }
                object current = top.Current;
                switch (current)
                {
                    case WaitForSeconds w:
                        m_Kind = Wait.Seconds;
                        m_ResumeTime = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        m_Kind = Wait.EndOfFrame;
                        return;
                    case Coroutine _:
                    case AsyncOperation _:
                        if (IsDone(current))
                            continue;
                        m_Kind = Wait.Other;
                        m_WaitingOn = current;
                        return;
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    default:
                        m_Kind = Wait.NextFrame;
                        m_ResumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }
    }
}
