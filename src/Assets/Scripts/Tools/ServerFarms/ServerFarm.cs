/*
 * Holds named service endpoints, mapping each service key to an ordered list of instances.
 * Instances are appended per key. Clone, SetDefaultValuesFrom and OverrideServicesFrom move whole
 * lists between farms by reference. Equals compares the farm's metadata and each key's list in
 * order.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts
{
    public class ServerFarm
    {
        public ServerFarm(
            string name,
            string environment,
            string region)
        {
            Name = name;
            Environment = environment;
            Region = region;
            Services = new Dictionary<string, List<ServiceInstance>>();
        }

        public string Name
        {
            get;
            private set;
        }

        public string Environment
        {
            get;
            private set;
        }

        public string Region
        {
            get;
            private set;
        }

        public Dictionary<string, List<ServiceInstance>> Services
        {
            get;
            private set;
        }

        public List<ServiceInstance> GetServiceInstances(string key)
        {
            List<ServiceInstance> serviceInstances;
            // Returns null rather than an empty list for an unknown key, and callers test for
            // null.
            if (Services.TryGetValue(key, out serviceInstances)) { return serviceInstances; }
            return null;
        }

        public void AddServiceInstance(
            string key,
            string url,
            int load,
            int priority = 0)
        {
            // The list is created on first use of a key. Duplicates are allowed, so adding the
            // same URL twice gives two entries.
            List<ServiceInstance> serviceInstances = GetServiceInstances(key);
            if (serviceInstances == null)
            {
                serviceInstances = new List<ServiceInstance>();
                Services.Add(key, serviceInstances);
            }
            serviceInstances.Add(new ServiceInstance(key, url, load, priority));
        }

        public ServerFarm Clone()
        {
            var clone = new ServerFarm(
                Name,
                Environment,
                Region);

            // The dictionary is new, but its lists are the same objects. Adding an instance under
            // an existing key of the clone also changes the source farm.
            clone.Services = new Dictionary<string, List<ServiceInstance>>(Services);
            return clone;
        }

        /// <summary>
        /// This overload does not override object.Equals. A null other throws on the first
        /// comparison.
        /// </summary>
        public bool Equals(ServerFarm other)
        {
            if (Name != other.Name) { return false; }
            if (Environment != other.Environment) { return false; }
            if (Region != other.Region) { return false; }
            // Both key-presence loops make the key sets identical, so indexing other.Services
            // below cannot miss.
            foreach (KeyValuePair<string, List<ServiceInstance>> serviceInstance in Services)
            {
                if (!other.Services.ContainsKey(serviceInstance.Key)) { return false; }
            }
            foreach (KeyValuePair<string, List<ServiceInstance>> serviceInstance in other.Services)
            {
                if (!Services.ContainsKey(serviceInstance.Key)) { return false; }
            }
            foreach (KeyValuePair<string, List<ServiceInstance>> serviceInstance in Services)
            {
                List<ServiceInstance> serviceInstances = Services[serviceInstance.Key];
                List<ServiceInstance> otherServiceInstances = other.Services[serviceInstance.Key];
                if (serviceInstances.Count != otherServiceInstances.Count) { return false; }
                // Order counts: [a, b] and [b, a] are unequal.
                for (int i = 0; i < serviceInstances.Count; ++i)
                {
                    if (!serviceInstances[i].Equals(otherServiceInstances[i])) { return false; }
                }
            }
            return true;
        }

        public void SetDefaultValuesFrom(ServerFarm source)
        {
            foreach (KeyValuePair<string, List<ServiceInstance>> serviceInstance in source.Services)
            {
                // Existing lists are kept. Missing keys get the source's list object itself.
                if (!Services.ContainsKey(serviceInstance.Key))
                {
                    Services[serviceInstance.Key] = serviceInstance.Value;
                }
            }
        }

        public void OverrideServicesFrom(ServerFarm source)
        {
            foreach (KeyValuePair<string, List<ServiceInstance>> serviceInstance in source.Services)
            {
                // The whole list is replaced, so an override with one instance drops every other
                // instance under that key.
                Services[serviceInstance.Key] = serviceInstance.Value;
            }
        }

        public void LogContent()
        {
            Logger.Log("Using service instances:");
            foreach (KeyValuePair<string, List<ServiceInstance>> serviceInstancesPair in Services)
            {
                foreach (ServiceInstance serviceInstance in Services[serviceInstancesPair.Key])
                {
                    Logger.Log("  - " + serviceInstance.Key + ": " + serviceInstance.URL + " [" + serviceInstance.Load + "%" + (serviceInstance.Priority > 0 ? ", p" + serviceInstance.Priority : string.Empty) + "]");
                }
            }
            Logger.Log(string.Empty);
        }
    }
}
