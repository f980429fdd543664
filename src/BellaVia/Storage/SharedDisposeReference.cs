using System;
using BellaVia.Storage.Properties;
using Common.Logging;

namespace BellaVia.Storage
{
    /// <summary>
    /// Reference counter that disposes the wrapped object when the last reference is released.
    /// </summary>
    /// <typeparam name="T">The datatype</typeparam>
    /// <remarks>Not thread safe.</remarks>
    public class SharedDisposeReference<T> where T : IDisposable
    {
        /// <summary>
        /// The wrapped object is disposed by the last Release; callers must not dispose it
        /// themselves.
        /// </summary>
        private readonly T m_T;
        private int m_Counter;
        private static readonly ILog m_Log = LogManager.GetLogger("SharedDisposeReference");

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedDisposeReference&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="t">The t.</param>
        public SharedDisposeReference(T t)
        {
            m_T = t;

            // Calls GetType on the wrapped object, so a null argument fails here with a
            // NullReferenceException.
            m_Log.Info(string.Format("SharedDispose create for object type {0}", m_T.GetType().Name));
            // The creator owns the first reference, so the counter starts at 1 and one Release is
            // needed to dispose.
            AddRef();
        }

        ~SharedDisposeReference()
        {
            // Any reference not released before collection is reported here. It is logged, not
            // thrown: an exception on the finalizer thread would end the process.
            if (m_Counter > 0)
            {
                m_Log.Error("AddRef/Release do not match for " + typeof(T).Name + " - " + m_Counter + " references left");
            }
        }

        /// <summary>
        /// Add a reference to the SharedDisposeReference.
        /// </summary>
        public void AddRef()
        {
            m_Counter++;

            m_Log.Info(string.Format("SharedDispose ref added for type {0}, new ref {1}", m_T.GetType().Name, m_Counter));
        }

        /// <summary>
        /// Release a reference to the SharedDisposeReference. If the reference counter reaches 0, named object will be disposed.
        /// </summary>
        public void Release()
        {
            // Nothing stops the counter from going below zero; a Release after it reached 0 leaves
            // it negative and skips Dispose.
            m_Counter--;

            m_Log.Info(string.Format("SharedDispose ref released for type {0}, new ref {1}", m_T.GetType().Name, m_Counter));

            // Dispose runs only on the exact transition to zero, once per object in normal use.
            if (m_Counter == 0)
            {
                m_T.Dispose();
            }
        }

        /// <summary>
        /// Access to the underlying object. This throws an exception, if the object was already disposed!
        /// </summary>
        /// <value>The ref.</value>
        public T Ref
        {
            get
            {
                // A counter of zero means the object was disposed; a negative counter passes this
                // check.
                if (m_Counter == 0)
                {
                    throw new InvalidOperationException(string.Format(Resources.ResII_AccessDisposedObject, m_T.GetType().Name));
                }

                return m_T;
            }
        }
    }
}
