/*
 * Bundles what is needed to build a container implementation: a container stream factory, the
 * current hash identifier, two hash stream factories and two reference-counted shared services.
 * The constructor takes one count on each shared reference. Dispose gives both counts back and
 * disposes the container stream factory. The finalizer path only marks the instance disposed.
 * StreamMgr and ProjectLockHandling unwrap the shared references through Ref, while the other
 * properties return the stored objects as given.
 */
using System;
using BellaVia.Storage.Utilities;

namespace BellaVia.Storage
{
    /// <summary>
    /// Configuration class used to create a IContainerImplementation instance
    /// </summary>
    public class ContainerImplementationConfiguration : IDisposable
    {
        private readonly IStreamFactory m_ContStreamFactory;
        private readonly Guid m_HashID;
        private readonly IHashableStreamFactoryFactory m_HashStreamFactoryFactory;
        private readonly IHashableRangeStreamFactory m_HashRangeStreamFactory;
        private readonly SharedDisposeReference<IStreamMgr> m_srStreamMgr;
        private readonly SharedDisposeReference<IProjectLockHandling> m_srProjectLockHandling;

        /// <summary>
        /// Creates a new configuration object using the given container stream factory, the given 
        /// hash properties and the given shared, disposable resources
        /// </summary>
        public ContainerImplementationConfiguration(
            IStreamFactory contStreamFactory, 
            Guid currentHashID, 
            IHashableStreamFactoryFactory hashStreamFactoryFactory, 
            IHashableRangeStreamFactory hashRangeStreamFactory,
            SharedDisposeReference<IStreamMgr> srStreamMgr,
            SharedDisposeReference<IProjectLockHandling> srProjectLockHandling)
        {
            m_ContStreamFactory = contStreamFactory;
            m_HashID = currentHashID;
            m_HashStreamFactoryFactory = hashStreamFactoryFactory;
            m_HashRangeStreamFactory = hashRangeStreamFactory;
            m_srStreamMgr = srStreamMgr;
            // Each AddRef is matched by exactly one Release in Dispose(true). A null shared
            // reference fails here at the AddRef call rather than later.
            m_srStreamMgr.AddRef();
            m_srProjectLockHandling = srProjectLockHandling;
            m_srProjectLockHandling.AddRef();
        }

        ~ContainerImplementationConfiguration()
        {
            Dispose(false);
        }

        /// <see cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose, all cleanup has run, so the finalizer is suppressed to
            // avoid a second, redundant pass.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // The flag makes repeated Dispose calls no-ops, so each Release and the factory
            // disposal happen at most once.
            if (m_AlreadyDisposed) return;

            // When called from the finalizer, referenced managed objects may already have been
            // finalized, so they are left untouched and only the flag is set.
            if (isDisposing)
            {
                // The container stream factory is owned by this configuration and disposed with it.
                if (null != m_ContStreamFactory)
                {
                    m_ContStreamFactory.Dispose();
                }
                if (null != m_srStreamMgr)
                {
                    m_srStreamMgr.Release();
                }
                if (null != m_srProjectLockHandling)
                {
                    m_srProjectLockHandling.Release();
                }
            }
            m_AlreadyDisposed = true;
        }

        public IStreamFactory ContainerStreamFactory
        {
            get { return m_ContStreamFactory; }
        }

        public Guid CurrentHashID
        {
            get { return m_HashID; }
        }

        public IHashableStreamFactoryFactory HashStreamFactoryFactory
        {
            get { return m_HashStreamFactoryFactory; }
        }

        public IHashableRangeStreamFactory HashRangeStreamFactory
        {
            get { return m_HashRangeStreamFactory; }
        }

        public IStreamMgr StreamMgr
        {
            get { return m_srStreamMgr.Ref; }
        }

        public IProjectLockHandling ProjectLockHandling
        {
            get { return m_srProjectLockHandling.Ref; }
        }

        /// <summary>
        /// Set at the end of the first Dispose(bool) call, whether from Dispose or from the
        /// finalizer.
        /// </summary>
        private bool m_AlreadyDisposed;
    }
}
