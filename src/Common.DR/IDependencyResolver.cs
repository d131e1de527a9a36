/*
 * Declares a dependency resolver contract that registers, removes and looks up DependencyInfo
 * entries by name or type, and runs resolution. Resolution can be deferred, disabled or traced,
 * and DoneResolvingEvent reports when it ends. Resolving and deferring each have a current Enum
 * mode and a settable default, and each has overloads with and without an explicit mode.
 */
using System;

namespace Common.DR
{
    public interface IDependencyResolver
    {
        object StateLock { get; set; }
        bool IsDeferResolve { get; }
        bool IsDisabled { get; }
        bool IsResolving { get; }
        bool IsTracing { get; set; }
        DependencyInfo Instigator { get; }

        Enum ResolveType { get; }
        Enum DefaultResolveType { get; set; }
        Enum DeferType { get; }
        Enum DefaultDeferType { get; set; }
        event EventHandler DoneResolvingEvent;

        void DeferResolve();
        void DeferResolve(Enum deferType);
        void Disable();
        void Enable();
        void Resolve();
        void Resolve(Enum resolveType);
        void MarkVisited(Type type);
        void MarkVisited(string name);
        void Add(DependencyInfo depInfo);
        bool Contains(string depInfoName);
        void Remove(DependencyInfo depInfo);
        void Remove(string depInfoName);
        void Init();
        void MarkAllPending();
        void TracingOn();
        void TracingOff();
        DependencyInfo GetDependencyInfo(Type type);
        DependencyInfo GetDependencyInfo(string name);
        /// <summary>
        /// These overloads add a flag that chooses whether a failed lookup asserts; the shorter
        /// overloads leave that choice to the implementation.
        /// </summary>
        DependencyInfo GetDependencyInfo(Type type, bool assertIfNotFound);
        DependencyInfo GetDependencyInfo(string name, bool assertIfNotFound);

        void ConditionalResolve(DependencyInfo instigator);
        void AddVisited(DependencyInfo depInfo);
    }
}
