// The device's stand-in: the Android Java plugins are not here. Each call that reaches the device is kept in
// AndroidJavaObject.calls for the host to read. Nothing answers by itself: a plugin's answer is a message that
// only the host sends, with GameObject.SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public static readonly List<string> calls = new List<string>();
		protected string className;

		protected AndroidJavaObject()
		{
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Record("new " + className, args);
		}

		public void Call(string methodName, params object[] args)
		{
			Record(className + "." + methodName, args);
		}

		public void Dispose()
		{
		}

		protected static void Record(string call, object[] args)
		{
			calls.Add(call + "(" + string.Join(", ", args) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Record(className + "." + methodName, args);
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}
}
