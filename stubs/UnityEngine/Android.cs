// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy): static calls
// on the SDK's Java class reach the plain SDK stand-in (stubs/Sdk); any other class or method is an error
// log. The SDK calls a proxy back by method name, found by reflection as Unity's AndroidJavaProxy.Invoke does.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            args ??= new object[0];
            if (className != Sdk.MySDKManagerJava.ClassName)
            {
                Debug.LogError("AndroidJavaObject.CallStatic: 未知的Java类 " + className + " (" + methodName + ")");
                return;
            }
            MethodInfo method = FindStatic(typeof(Sdk.MySDKManagerJava), methodName, args);
            if (method == null)
            {
                Debug.LogError("AndroidJavaObject.CallStatic: " + className + " 没有方法 " + methodName + " (" + args.Length + " 个参数)");
                return;
            }
            try
            {
                method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>The static method of that name whose parameters take the arguments.</summary>
        private static MethodInfo FindStatic(Type type, string name, object[] args)
        {
            foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.Name == name && Accepts(m, args)) return m;
            return null;
        }

        internal static bool Accepts(MethodInfo m, object[] args)
        {
            var parameters = m.GetParameters();
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
            {
                var p = parameters[i].ParameterType;
                if (args[i] == null ? p.IsValueType : !p.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class AndroidJavaProxy
    {
        internal readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        /// <summary>Calls the proxy's instance method of that name (private included); its exception is logged.</summary>
        internal void InvokeCallback(string methodName, object[] args)
        {
            MethodInfo method = null;
            for (var t = GetType(); t != null && method == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && AndroidJavaObject.Accepts(m, args))
                    {
                        method = m;
                        break;
                    }
            if (method == null)
            {
                Debug.LogError("AndroidJavaProxy: " + javaInterface + " 没有方法 " + methodName);
                return;
            }
            try
            {
                method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
