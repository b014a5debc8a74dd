// Stand-in for Unity's coroutines: StartCoroutine runs a routine to its first yield at once, then on
// as the host steps frames. null waits a frame, WaitForSeconds waits that long, and a nested
// IEnumerator runs to its end first. A routine that throws is logged and stopped, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        private float resumeAt;

        internal Coroutine(IEnumerator routine)
        {
            routines.Push(routine);
            running.Add(this);
            Resume();
        }

        internal static void ResumeDue()
        {
            foreach (var coroutine in running.ToArray())
            {
                if (Time.time >= coroutine.resumeAt)
                {
                    coroutine.Resume();
                }
            }
        }

        private void Resume()
        {
            try
            {
                while (routines.Count > 0)
                {
                    var routine = routines.Peek();
                    if (!routine.MoveNext())
                    {
                        routines.Pop();
                        continue;
                    }
                    if (routine.Current is IEnumerator nested)
                    {
                        routines.Push(nested);
                        continue;
                    }
                    resumeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            running.Remove(this);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; } = 0.02f;

        /// <summary>
        /// The host's clock: one frame passes, and the coroutines that are due go on.
        /// </summary>
        public static void Step(float frameTime)
        {
            deltaTime = frameTime;
            time += frameTime;
            Coroutine.ResumeDue();
        }

        internal static void Reset()
        {
            time = 0f;
        }
    }
}
