using System;
using Qualevex.Component;

namespace Qualevex.RemoteInterfaceFactory
{
    /// <summary>
    /// Makes the clients of the remote interfaces served at one address.
    /// </summary>
    public class RemoteInterfaceFactory
    {
        string _ipaddr;
        string _port;

        public RemoteInterfaceFactory(string ipaddr, string port)
        {
            _ipaddr = ipaddr;
            _port = port;
        }

        public T CreateRemoteInterface<T>(Type type) where T : ComponentIF
        {
            T rem_if = (T)Activator.CreateInstance(type);
            rem_if._url = "tcp://" + _ipaddr + ":" + _port + "/";
            return rem_if;
        }
    }
}
