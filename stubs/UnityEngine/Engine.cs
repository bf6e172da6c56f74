// Stand-in for the Unity engine: the frame loop that the host drives, time, screen, input, logging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// The host's part: each frame calls Start once, then Update, the coroutines and OnGUI on the
    /// enabled behaviours of active objects, found by name as Unity does.
    /// </summary>
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public Func<bool> ready;
        }

        static List<Routine> routines = new List<Routine>();
        static int frame_count;

        /// <summary>Set by Application.Quit.</summary>
        public static bool mQuit;
        /// <summary>What the GUI drew in the last frame, one control a line.</summary>
        public static List<string> mShown = new List<string>();

        /// <summary>
        /// Calls a method of the behaviour by name, private ones too; what it throws is logged.
        /// </summary>
        internal static object Call(MonoBehaviour inBehaviour, string inMethodName)
        {
            MethodInfo method = inBehaviour.GetType().GetMethod(inMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(inBehaviour, null);
            }
            catch (TargetInvocationException exc)
            {
                Debug.LogException(exc.InnerException);
                return null;
            }
        }

        internal static void StartRoutine(MonoBehaviour inOwner, IEnumerator inBody)
        {
            Routine routine = new Routine { owner = inOwner, body = inBody };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine inRoutine)
        {
            bool more;
            try
            {
                more = inRoutine.body.MoveNext();
            }
            catch (Exception exc)
            {
                Debug.LogException(exc);
                more = false;
            }
            if (!more)
            {
                routines.Remove(inRoutine);
                return;
            }
            object current = inRoutine.body.Current;
            int yielded = frame_count;
            if (current is WaitForSeconds)
            {
                float until = Time.time + ((WaitForSeconds)current).seconds;
                inRoutine.ready = () => Time.time >= until;
            }
            else if (current is WWW)
                inRoutine.ready = () => ((WWW)current).isDone;
            else
                inRoutine.ready = () => frame_count > yielded;
        }

        static bool Live(MonoBehaviour inBehaviour)
        {
            return inBehaviour.enabled && inBehaviour.gameObject.activeSelf;
        }

        /// <summary>
        /// Runs one frame and waits out the rest of its 1/60 s.
        /// </summary>
        public static void RunFrame()
        {
            DateTime frame_end = DateTime.UtcNow.AddSeconds(Time.deltaTime);
            MonoBehaviour[] behaviours = Array.ConvertAll(Object.FindObjectsOfType(typeof(MonoBehaviour)), found => (MonoBehaviour)found);
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Live(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Live(behaviour))
                    Call(behaviour, "Update");
            }
            foreach (Routine routine in routines.ToArray())
            {
                // A coroutine whose object is inactive waits here and resumes on reactivation;
                // Unity instead stops all coroutines of a deactivated object.
                if (routine.owner.gameObject.activeSelf && routine.ready())
                    Step(routine);
            }
            mShown.Clear();
            GUI.BeginFrame();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Live(behaviour))
                    Call(behaviour, "OnGUI");
            }
            Input.EndFrame();
            Time.time += Time.deltaTime;
            frame_count++;
            TimeSpan left = frame_end - DateTime.UtcNow;
            if (left > TimeSpan.Zero)
                Thread.Sleep(left);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float inSeconds)
        {
            seconds = inSeconds;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This stub fixes every frame at 1/60 s, unlike Unity, where deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1.0f / 60.0f; } }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1024 by 768 here, whereas Unity reports the real window size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    public enum KeyCode { B, D, LeftShift }

    /// <summary>
    /// The host sets the cursor, the left button, the keys and the text of the next frame.
    /// </summary>
    public static class Input
    {
        static bool held, was_held;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), previous_keys = new HashSet<KeyCode>();

        /// <summary>Screen pixels, origin at the bottom left.</summary>
        public static Vector3 mousePosition;
        /// <summary>The frame's typed text; '\b' is a backspace.</summary>
        public static string inputString = string.Empty;

        public static void SetMouseButton(bool inHeld)
        {
            held = inHeld;
        }

        public static void SetKeys(IEnumerable<KeyCode> inKeys)
        {
            keys = new HashSet<KeyCode>(inKeys);
        }

        internal static void EndFrame()
        {
            was_held = held;
            previous_keys = keys;
            keys = new HashSet<KeyCode>();
            inputString = string.Empty;
        }

        /// <summary>
        /// Only the left button exists in this stub, so button 1 or 2 is never pressed, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int inButton) { return inButton == 0 && held; }
        public static bool GetMouseButtonDown(int inButton) { return inButton == 0 && held && !was_held; }
        public static bool GetMouseButtonUp(int inButton) { return inButton == 0 && !held && was_held; }
        public static bool GetKey(KeyCode inKey) { return keys.Contains(inKey); }
        public static bool GetKeyDown(KeyCode inKey) { return keys.Contains(inKey) && !previous_keys.Contains(inKey); }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.mQuit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object inMessage) { Console.WriteLine("[Log] " + inMessage); }
        public static void LogWarning(object inMessage) { Console.WriteLine("[Warning] " + inMessage); }
        public static void LogError(object inMessage) { Console.WriteLine("[Error] " + inMessage); }
        public static void LogException(Exception inException) { Console.WriteLine("[Exception] " + inException); }
    }
}
