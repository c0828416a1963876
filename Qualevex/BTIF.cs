using System;
using System.Runtime.Remoting;
using Qualevex.Component;

namespace Qualevex.BTIF
{
    /// <summary>
    /// The commands that drive a mass spec through the remote server. Each returns 0 when it ran.
    /// </summary>
    public interface IRFAAO
    {
        int connect_rem_server(string ipaddr, int port);
        int connect_mass_spec(string ipaddr, int port);
        int disconnect();
        int WriteXICData(String filename);
        int is_connected_rem_server(out int success);
        int is_connected_mass_spec(out int success);
        int set_project(string name);
        int equilibrate();
        int max_equilibrate_time(out int sec);
        int start_acq(out double delay);
        int stop_acq();
        int get_instrument_name(out string name);
        int get_acq_status(out int status);
        int set_sample(string batch_id, string seq_name, string method_name);
        int standby();
    }

    /// <summary>
    /// The interface server: published under name, it never expires and hands each call to
    /// handler.
    /// </summary>
    public class RFAAOIFS : MarshalByRefObject, IRFAAO
    {
        IRFAAO _handler;

        public RFAAOIFS(string name, IRFAAO handler)
        {
            _handler = handler;
            RemotingServices.Marshal(this, name);
        }

        public override object InitializeLifetimeService() { return (null); }

        public int connect_rem_server(string ipaddr, int port) { return _handler.connect_rem_server(ipaddr, port); }
        public int connect_mass_spec(string ipaddr, int port) { return _handler.connect_mass_spec(ipaddr, port); }
        public int disconnect() { return _handler.disconnect(); }
        public int WriteXICData(String filename) { return _handler.WriteXICData(filename); }
        public int is_connected_rem_server(out int success) { return _handler.is_connected_rem_server(out success); }
        public int is_connected_mass_spec(out int success) { return _handler.is_connected_mass_spec(out success); }
        public int set_project(string name) { return _handler.set_project(name); }
        public int equilibrate() { return _handler.equilibrate(); }
        public int max_equilibrate_time(out int sec) { return _handler.max_equilibrate_time(out sec); }
        public int start_acq(out double delay) { return _handler.start_acq(out delay); }
        public int stop_acq() { return _handler.stop_acq(); }
        public int get_instrument_name(out string name) { return _handler.get_instrument_name(out name); }
        public int get_acq_status(out int status) { return _handler.get_acq_status(out status); }
        public int set_sample(string batch_id, string seq_name, string method_name) { return _handler.set_sample(batch_id, seq_name, method_name); }
        public int standby() { return _handler.standby(); }
    }

    /// <summary>
    /// The client of a remote IRFAAO; out values come back through ref.
    /// </summary>
    public class RFAAOIF : ComponentIF
    {
        IRFAAO rem { get { return (IRFAAO)_remote; } }

        public int connect_rem_server(string ipaddr, int port) { return rem.connect_rem_server(ipaddr, port); }
        public int connect_mass_spec(string ipaddr, int port) { return rem.connect_mass_spec(ipaddr, port); }
        public int disconnect() { return rem.disconnect(); }
        public int WriteXICData(String filename) { return rem.WriteXICData(filename); }
        public int is_connected_rem_server(ref int success) { return rem.is_connected_rem_server(out success); }
        public int is_connected_mass_spec(ref int success) { return rem.is_connected_mass_spec(out success); }
        public int set_project(string name) { return rem.set_project(name); }
        public int equilibrate() { return rem.equilibrate(); }
        public int max_equilibrate_time(ref int sec) { return rem.max_equilibrate_time(out sec); }
        public int start_acq(ref double delay) { return rem.start_acq(out delay); }
        public int stop_acq() { return rem.stop_acq(); }
        public int get_instrument_name(ref string name) { return rem.get_instrument_name(out name); }
        public int get_acq_status(ref int status) { return rem.get_acq_status(out status); }
        public int set_sample(string batch_id, string seq_name, string method_name) { return rem.set_sample(batch_id, seq_name, method_name); }
        public int standby() { return rem.standby(); }
    }
}
