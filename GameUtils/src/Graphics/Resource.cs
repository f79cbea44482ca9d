/*
 * Base for graphics resources whose backing data is built by a factory. The constructor registers
 * the resource with GameEngine. Each factory change disposes any old data, then builds new data
 * through the subclass and runs the DataCreated hook. Dispose releases the registration and then
 * the data.
 */
using System;

namespace GameUtils.Graphics
{
    public abstract class Resource<T>
        : IFactoryDependentResource
        where T : Data.ResourceData
    {
        public bool IsCreated { get; private set; }
        public object Tag { get; set; }

        private readonly ResourceHandle handle;

        internal T Data { get; private set; }

        protected abstract T CreateData(Data.Factory factory);
        protected abstract void ApplyChanges();

        protected Resource()
        {
            IsCreated = false;

            handle = GameEngine.RegisterResource(this);
        }

        void IFactoryDependentResource.FactoryChanged(Data.Factory factory)
        {
            // Old data is disposed before any replacement, and a null factory leaves the resource
            // with IsCreated false.
            DisposeInner();

            if (factory != null)
            {
                Data = CreateData(factory);

                IsCreated = true;

                // Runs after IsCreated is set, so subclasses can push their cached state into the
                // new data.
                DataCreated(Data);
            }
        }

        void IResource.ApplyChanges()
        {
            ApplyChanges();
        }

        protected virtual void DataCreated(T data) { }

        private void DisposeInner()
        {
            IsCreated = false;

            if (Data != null)
            {
                this.Data.Dispose();
            }
        }

        #region IDisposable Members
        
        public void Dispose()
        {
            handle.Dispose();
            DisposeInner();
        }

        ~Resource() { DisposeInner(); }

        #endregion
    }
}
