// Stand-in for Unity's Android bridge (engine not rebuilt; no Java): static calls are recorded, nothing runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }

    public class AndroidJavaClass
    {
        // Stand-in record: "<class>.<method>" of every CallStatic, oldest first.
        public static readonly List<string> calls = new List<string>();

        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            calls.Add(className + "." + methodName);
        }
    }
}
