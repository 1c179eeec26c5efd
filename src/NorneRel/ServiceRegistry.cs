/*
 * Holds services keyed by Type, one instance per key. Registering an existing key fails with a
 * warning unless overwrite is on. A lookup of a missing type logs and returns default, which is
 * null for reference types. Removing a missing type only logs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneRel
{
    public class ServiceRegistry: IServiceRegistry
    {
        IDictionary<Type, object> serviceRegistry;
        public ServiceRegistry()
        {
            serviceRegistry = new Dictionary<Type, object>();
        }

        #region IServiceRegistry implementation
        public void Dispose()
        {
            if (serviceRegistry != null)
            {
                serviceRegistry.Clear();
            }
            serviceRegistry = null;
        }

        public bool RegisterService(Type type, object service, bool overwriteExisting = false)
        {  
            if (serviceRegistry.ContainsKey(type))
            {
                if (overwriteExisting)
                {
                    // With overwrite on, the old entry is removed first, so Add below cannot throw
                    // on the duplicate key.
                    serviceRegistry.Remove(type);
                }
                else
                {
                    Debug.LogWarning("ServiceRegistry | Service of type '" + service.GetType() + "' already registered");
                    return false;
                }
            }
            serviceRegistry.Add(type, service);
            return true;
        }

        public T GetService<T>()
        {
            try
            {
                // The lookup uses exactly typeof(T), so a service registered under an interface is
                // found only through that interface; a wrong cast throws InvalidCastException,
                // which is not caught.
                return (T)serviceRegistry[typeof(T)];
            }
            catch (KeyNotFoundException)
            {
                Debug.LogWarning("ServiceRegistry | Service of type '" + typeof(T) + "' not registered");
                return default(T);
            }
        }

        public void RemoveService<T>()
        {
            try
            {
                if (!serviceRegistry.Remove(typeof(T)))
                {
                    // Thrown so that a failed removal shares the catch block's warning.
                    throw new KeyNotFoundException();
                }
            }
            catch (KeyNotFoundException)
            {
                Debug.LogWarning("ServiceRegistry | Service of type '" + typeof(T) + "' not registered");
            }
        }
        #endregion
    }
}
