// Stands in for Ninject (the IoC container), which is not served: the kernel, Bind<T>().To<TImpl>()
// and Get<T>() as App.cs and 002's AppHelper call them. Bindings are transient: each Get builds a new TImpl.
using System;
using System.Collections.Generic;

namespace Ninject
{
    public interface IKernel
    {
        IBindingToSyntax<T> Bind<T>();
        T Get<T>();
    }

    public interface IBindingToSyntax<T>
    {
        void To<TImpl>() where TImpl : T, new();
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Func<object>> _bindings = new Dictionary<Type, Func<object>>();

        public IBindingToSyntax<T> Bind<T>()
        {
            return new BindingToSyntax<T>(this);
        }

        public T Get<T>()
        {
            Func<object> crear;
            lock (_bindings)
            {
                if (!_bindings.TryGetValue(typeof(T), out crear))
                    throw new InvalidOperationException("No binding for " + typeof(T).FullName);
            }
            return (T)crear();
        }

        private class BindingToSyntax<T> : IBindingToSyntax<T>
        {
            private readonly StandardKernel _kernel;

            public BindingToSyntax(StandardKernel kernel)
            {
                _kernel = kernel;
            }

            public void To<TImpl>() where TImpl : T, new()
            {
                lock (_kernel._bindings)
                {
                    _kernel._bindings[typeof(T)] = () => new TImpl();
                }
            }
        }
    }
}
