/*
 * Defines a callback delegate that takes an int index. It also defines a contract for a list of
 * event binding records that can be added, removed, bound and unbound as a group.
 */
using System.Collections.Generic;

namespace Agilent.SA.Utils
{
    public delegate void ForDelegate(int i);

    public interface IEventBindingManager
    {
        List<EventBindingManager.EventBindingInfo> InfoList { get; }

        void Add(EventBindingManager.EventBindingInfo info,
                 bool subscribeNow = true);
        void Bind();
        void Unbind();
        void Remove(EventBindingManager.EventBindingInfo info);
        void Remove(object target, string eventName);
    }
}
