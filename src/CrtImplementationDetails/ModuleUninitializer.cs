using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;


namespace CrtImplementationDetails
{
    // This class is used to notify the native Module Loader that an assembly
    // is being unloaded.

    internal class ModuleUninitializer : Stack
    {
        [SecurityCritical]
        private static object @lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        /// <summary>
        /// Taking the lock keeps preparing the delegate and pushing it a single step, so unload
        /// never sees an unprepared entry.
        /// </summary>
        [SecuritySafeCritical] // we cannot mark PrepareDelegate as safecritical because is called from EH clauses (bug82614).
        internal void AddHandler(EventHandler handler)
        {
            // Set by Monitor.Enter only once the lock is held, so the finally block releases it
            // only when it was actually taken.
            bool bGotLock = false;
            try
            {
                Monitor.Enter(@lock, ref bGotLock);
                if (bGotLock)  
                {
                    // Pushing entries in the stack and prepare the delegate should be atomic. 
                    // Otherwise unloading Domain has no chance to prepare the entry in the stack.
                    RuntimeHelpers.PrepareDelegate(handler);
                    base.Push(handler);
                }
            }
            finally
            {
                if (bGotLock)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // Want to be notified before appdomain or process goes away
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            // The same handler is attached to both events, so it can run twice if both fire.
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }


        /// <summary>
        /// Prepared ahead of time so it can run during unload without needing to be compiled then.
        /// </summary>
        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            bool bGotLock = false;
            try
            {
                Monitor.Enter(@lock, ref bGotLock);
                if (bGotLock)
                {
                    // Stack enumeration runs from the most recently added handler to the first, so
                    // cleanup runs in reverse registration order.
                    foreach (EventHandler handle in this)
                    {
                        handle(source, arguments);
                    }
                }
            }
            finally
            {
                if (bGotLock)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
