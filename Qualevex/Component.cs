using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Qualevex.Utilities;

namespace Qualevex.Component
{
    public static class IComponent_ENUMS
    {
        public enum LOG_LEVEL { INFO }
    }

    /// <summary>
    /// A component: its name, log, cfg file, and the TCP channel on the cfg's PORT where its
    /// interface server is reached.
    /// </summary>
    public abstract class Component
    {
        protected string _name = "";
        protected ConfigFile _cfg_file = null;
        string _logname = null;
        int _port = 0;
        MarshalByRefObject _iserver = null;
        TcpChannel _channel = null;

#region constructor
        public Component() { }

        public Component(String name, String logname, String cfgname)
        {
            _name = name;
            _logname = logname;
            log_msg(name + " started with cfg " + cfgname);
        }

        /// <summary>
        /// Builds T with the name, logname and cfgname in args, then runs it for as long as the
        /// process lives. Throws when it can't be initialized.
        /// </summary>
        public static void main<T>(List<string> args) where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), args[0], args[1], args[2]);
            if (component.initialize() == false) throw (new Exception(args[0] + " failed to initialize"));
            while (true)
            {
                component.task_loop();
                Thread.Sleep(100);
            }
        }
#endregion

#region log
        public void log_msg(string msg) { log_msg(msg, 0); }

        public void log_msg(string msg, int msg_level)
        {
            lock (this)
            {
                File.AppendAllText(_logname, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + msg_level + "] " + msg + Environment.NewLine);
            }
        }
#endregion

#region config and interfaces
        /// <summary>
        /// result is -1 when the file can't be read or has no PORT entry.
        /// </summary>
        public virtual int load_config(string path, out int result)
        {
            result = 0;
            string port = null;
            try
            {
                _cfg_file = new ConfigFile(path);
            }
            catch (Exception e)
            {
                log_msg("failed to read cfg file " + path + " : " + e.Message);
                result = -1;
                return (0);
            }
            if ((_cfg_file.GetConfigVal("PORT", ref port) == false) || (int.TryParse(port, out _port) == false))
            {
                log_msg("missing cfg entry(s) for PORT");
                result = -1;
            }
            return (0);
        }

        protected void init_iserver(MarshalByRefObject iserver) { _iserver = iserver; }

        /// <summary>
        /// Opens the TCP channel on PORT, where the interface server is then served.
        /// </summary>
        protected virtual bool initialize()
        {
            try
            {
                IDictionary props = new Hashtable();
                props["name"] = _name;
                props["port"] = _port;
                _channel = new TcpChannel(props, null, null);
                ChannelServices.RegisterChannel(_channel, false);
            }
            catch (Exception e)
            {
                log_msg("failed to open tcp channel on port " + _port + " : " + e.Message);
                _channel = null;
                return false;
            }
            log_msg(_name + " serving on port " + _port);
            return true;
        }

        protected void clear_interfaces()
        {
            if (_channel == null) return;
            ChannelServices.UnregisterChannel(_channel);
            _channel = null;
        }

        protected abstract void task_loop();
#endregion
    }

    /// <summary>
    /// The client side of a remote interface, at the address a RemoteInterfaceFactory gives it.
    /// </summary>
    public class ComponentIF
    {
        internal string _url = null;
        protected object _remote = null;

        /// <summary>
        /// False when nothing answers at the address under that name.
        /// </summary>
        public bool initialize(string name)
        {
            try
            {
                MarshalByRefObject remote = (MarshalByRefObject)Activator.GetObject(typeof(MarshalByRefObject), _url + name);
                remote.GetLifetimeService();
                _remote = remote;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
