using System.Windows.Controls;
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Windows;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// This object manages ObservableCollection.CollectionChanged and/or PropertyChanged of objects
    /// for easy handling of release them.
    /// </summary>
    public class EventBindingManager : IDisposable, IEventBindingManager
    {
        /// <summary>
        /// This holds information about events that this objects has bound.
        /// </summary>
        public class EventBindingInfo
        {
            /// <summary>
            /// Gets the target to which a callback is bound.
            /// </summary>
            public object Target { get; private set; }

            /// <summary>
            /// Gets a callback which is bound to an event.
            /// </summary>
            public Delegate Callback { get; private set; }

            /// <summary>
            /// event name which is bound to a callback.
            /// </summary>
            public string EventName { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="target"></param>
            /// <param name="callback"></param>
            /// <param name="eventName"></param>
            public EventBindingInfo(object target, Delegate callback, string eventName)
            {
                Target = target;
                Callback = callback;
                EventName = eventName;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="target"></param>
            /// <param name="callback"></param>
            /// <param name="eventName"></param>
            public EventBindingInfo(object target, EventHandler callback, string eventName)
                : this(target, (Delegate)callback, eventName)
            {
            }
        }

        /// <summary>
        /// Created on first use through InfoList.
        /// </summary>
        private List<EventBindingInfo> _bindingInfoList = null;

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unbinding touches other objects, so it runs only on explicit Dispose. The finalizer path
        /// does nothing, because those objects may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Unbind();
                InfoList.Clear();
            }
        }

        ~EventBindingManager()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Gets the list of information on bound events.
        /// </summary>
        public List<EventBindingInfo> InfoList
        {
            get
            {
                // Lazy creation means InfoList is never null, even after Dispose clears it.
                return _bindingInfoList ?? (_bindingInfoList = new List<EventBindingInfo>());
            }
        }

        /// <summary>
        /// Adds an information into the list and bind to the event.
        /// </summary>
        /// <param name="info">Information about a event to bind</param>
        /// <param name="subscribeNow">true if you want to bind now, otherwise false.</param>
        public void Add(EventBindingInfo info, bool subscribeNow = true)
        {
            // Incomplete bindings are ignored without an error.
            if (info == null ||
                info.Target == null ||
                string.IsNullOrEmpty(info.EventName) ||
                info.Callback == null)
            {
                return;
            }
            // EventBindingInfo does not override Equals, so this blocks only the same instance.
            // Two instances with equal values are both stored.
            if (!InfoList.Contains(info))
            {
                InfoList.Add(info);
            }
            // With subscribeNow false, the binding is only recorded and gets attached by a later
            // Bind.
            if (subscribeNow)
            {
                Subscribe(info);
            }
        }

        /// <summary>
        /// Bind all events in the list.
        /// </summary>
        public void Bind()
        {
            // Subscribe removes before it adds, so calling Bind repeatedly does not attach a
            // callback twice.
            InfoList.ForEach(Subscribe);
        }

        /// <summary>
        /// Unbind all events in the list.
        /// </summary>
        public void Unbind()
        {
            InfoList.ForEach(Unsubscribe);
        }

        /// <summary>
        /// Removes the given information from the list, and unbind the event bound by the information.
        /// </summary>
        /// <param name="info"></param>
        public void Remove(EventBindingInfo info)
        {
            if (InfoList.Count == 0 || info == null)
            {
                return;
            }
            // Unsubscribe runs even when info was not in the list.
            InfoList.Remove(info);
            Unsubscribe(info);
        }

        /// <summary>
        /// Removes all information on the given target and event name from the list, and unbind those events.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="eventName"></param>
        public void Remove(object target, string eventName)
        {
            if (InfoList.Count == 0 || target == null)
            {
                return;
            }
            // Matches are collected first, because removing from InfoList inside its own ForEach
            // throws InvalidOperationException.
            var removings = new List<EventBindingInfo>();
            InfoList.ForEach(ev =>
            {
                // Uses the target's own Equals; the event name match is exact and case-sensitive.
                if (ev.Target.Equals(target) && ev.EventName == eventName)
                {
                    removings.Add(ev);
                }
            });
            removings.ForEach(ev =>
            {
                InfoList.Remove(ev);
                Unsubscribe(ev);
            });
        }

        private static void Subscribe(EventBindingInfo info)
        {
            Subscribe(info.Target, info.EventName, info.Callback);
        }

        private static void Unsubscribe(EventBindingInfo info)
        {
            Unsubscribe(info.Target, info.EventName, info.Callback);
        }

        /// <summary>
        /// Bind an event(eventName) defined in target with a callback.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="eventName"></param>
        /// <param name="callback"></param>
        public static void Subscribe(object target, string eventName, Delegate callback)
        {
            if (target == null ||
                string.IsNullOrEmpty(eventName) ||
                callback == null)
            {
                return;
            }
            var targetType = target.GetType();
            // Looks up the runtime type and includes non-public and static events. An unknown
            // event name does nothing.
            var ev = targetType.GetEvent(eventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            if (ev != null)
            {
                // The handler is removed before it is added, so repeated subscribes leave one copy
                // attached. A callback of the wrong delegate type makes Invoke throw.
                var remove = ev.GetRemoveMethod(true);
                remove.Invoke(target, new object[] { callback });
                var add = ev.GetAddMethod(true);
                add.Invoke(target, new object[] { callback });
            }
        }

        /// <summary>
        /// Unbind an event(eventName) defined in target from a callback.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="eventName"></param>
        /// <param name="callback"></param>
        public static void Unsubscribe(object target, string eventName, Delegate callback)
        {
            if (target == null ||
                string.IsNullOrEmpty(eventName) ||
                callback == null)
            {
                return;
            }
            var targetType = target.GetType();
            var ev = targetType.GetEvent(eventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            if (ev != null)
            {
                var remove = ev.GetRemoveMethod(true);
                remove.Invoke(target, new object[] { callback });
            }
        }
    }
}
