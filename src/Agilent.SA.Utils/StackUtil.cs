using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// Stack traces for diagnostics: who created an object, what the UI thread is doing.
	/// </summary>
	public static class StackUtil
	{
		private const int UIThreadWaitMs = 1000;

		/// <summary>
		/// The stack trace of the code that creates an object of the given base type: the frames
		/// above the constructors of that type and of the types derived from it.
		/// </summary>
		public static string GetCreator(Type baseType)
		{
			StackTrace trace = new StackTrace(1, true);
			StackFrame[] frames = trace.GetFrames() ?? new StackFrame[0];

			int first = 0;
			for (int i = 0; i < frames.Length; i++)
			{
				MethodBase method = frames[i].GetMethod();
				if (method != null && method.IsConstructor && baseType != null && baseType.IsAssignableFrom(method.DeclaringType))
					first = i + 1;
			}

			// no constructor of the type on the stack: the caller (the checker) is the creator's frame
			if (first == 0 && frames.Length > 1)
				first = 1;

			StringBuilder sb = new StringBuilder();
			for (int i = first; i < frames.Length; i++)
				AppendFrame(sb, frames[i]);
			return sb.ToString();
		}

		/// <summary>
		/// The UI thread's stack trace, taken on the UI thread (the application's SynchronizationContext).
		/// When the UI thread does not answer in time it is blocked, and the text says so.
		/// </summary>
		public static string GetUIThreadStackTrace()
		{
			SynchronizationContext uiContext = InstrumentServiceProvider.GetService<SynchronizationContext>();
			if (uiContext == null)
				return "UI thread unknown (no SynchronizationContext service)." + Environment.NewLine;
			if (uiContext == SynchronizationContext.Current)
				return new StackTrace(1, true).ToString();

			string uiStack = null;
			using (ManualResetEvent taken = new ManualResetEvent(false))
			{
				uiContext.Post(delegate
				{
					uiStack = new StackTrace(true).ToString();
					try
					{
						taken.Set();
					}
					catch (ObjectDisposedException)
					{
						// the caller stopped waiting
					}
				}, null);

				if (!taken.WaitOne(UIThreadWaitMs))
					return string.Format("UI thread did not respond within {0} ms; it is blocked and its stack trace could not be taken.", UIThreadWaitMs) + Environment.NewLine;
			}
			return uiStack;
		}

		private static void AppendFrame(StringBuilder sb, StackFrame frame)
		{
			MethodBase method = frame.GetMethod();
			if (method == null)
				return;
			sb.Append("   at ");
			if (method.DeclaringType != null)
				sb.Append(method.DeclaringType.FullName).Append('.');
			sb.Append(method.Name);
			string file = frame.GetFileName();
			if (!string.IsNullOrEmpty(file))
				sb.AppendFormat(" in {0}:line {1}", file, frame.GetFileLineNumber());
			sb.AppendLine();
		}
	}
}
