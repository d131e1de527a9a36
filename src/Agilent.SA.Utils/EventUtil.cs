/*
 * In debug builds, uses reflection to check whether an object's events still have subscribers, and
 * either reports them or removes them. For each public event it looks up a field of the same name
 * on the declaring type and inspects it only when its value is a plain EventHandler. Without
 * forcing, it logs the listener count and each handler's declaring type and method name through
 * AssertUtil.DebugAssert; with forcing, it calls the event's remove accessor for each handler,
 * then re-reads each field in a second pass and logs when a delegate remains. Both methods are
 * Conditional("DEBUG"), so their calls vanish from other builds.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace Agilent.SA.Utils
{
    public static class EventUtil
    {
        [Conditional("DEBUG")]
        public static void VerifyEventSourceHasNoListners(object eventSource, bool forceDisconnectListners)
        {
            var disconnectedList = new List<string>();
            var eventSourceType = eventSource.GetType();
            foreach (var eventInfo in eventSourceType.GetEvents())
            {
                var eventField = eventInfo.DeclaringType.GetField(eventInfo.Name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                // Events with no same-named field are skipped, and the pattern test below also
                // skips fields holding other delegate types such as EventHandler<T>.
                if (eventField == null)
                    continue;
                if (eventField.GetValue(eventSource) is System.EventHandler eventCallbacks)
                {
                    var callbacks = eventCallbacks.GetInvocationList();
                    var builder = new StringBuilder();
                    builder.Append(string.Format("Event Source={0}, Event Name={1}, Number of Listners={2}:", eventSourceType.FullName, eventInfo.Name, callbacks.Length));
                    if (forceDisconnectListners)
                    {
                        var eventRemoveMethod = eventInfo.GetRemoveMethod(true);
                        for (int i = 0; i < callbacks.Length; i++)
                        {
                            var callbackDelegate = callbacks[i];
                            // The invocation list is a snapshot taken before removal, so the
                            // removals do not change the array being iterated.
                            eventRemoveMethod.Invoke(eventSource, new object[] { callbackDelegate });
                        }
                        disconnectedList.Add(eventInfo.Name);
                    }
                    else
                    {
                        GetListnersDetails(callbacks, builder);
                        AssertUtil.DebugAssert("VerifyEventSourceHasNoListners", false, builder.ToString());
                    }
                }
            }
            if (disconnectedList.Count > 0)
            {
                foreach (var eventName in disconnectedList)
                {
                    var eventInfo = eventSourceType.GetEvent(eventName);
                    var eventField = eventInfo.DeclaringType.GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                    var eventCallbacks = eventField.GetValue(eventSource) as System.EventHandler;
                    var builder = new StringBuilder();
                    builder.Append(string.Format("Event Source={0}, Event Name={1}", eventSourceType.FullName, eventName));
                    if (eventCallbacks == null)
                    {
                        builder.Insert(0, "Successfully disconnected all event listners from: ");
                    }
                    else
                    {
                        builder.Insert(0, "Failed to disconnect all event listners from: ");
                        AssertUtil.DebugAssert("VerifyEventSourceHasNoListners", false, builder.ToString());
                    }
                }
            }
        }

        [Conditional("DEBUG")]
        private static void GetListnersDetails(System.Delegate[] callbacks, StringBuilder output)
        {
            var builder = new StringBuilder();
            for (int i = 0; i < callbacks.Length; i++)
            {
                var callbackDelegate = callbacks[i];
                builder.AppendLine();
                // Each listener goes on its own line with its index, such as "Event
                // Listners[0]=SomeType, Event Handler=OnChanged".
                builder.Append("Event Listners[" + i + "]=" + callbackDelegate.Method.DeclaringType + ", ");
                builder.Append("Event Handler=" + callbackDelegate.Method.Name);
            }
            output.Append(builder.ToString());
        }
    }
}
