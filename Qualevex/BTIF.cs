/*
 * Defines the command set for a mass spec behind a remote server and both ends of a .NET Remoting
 * link for it. RFAAOIFS publishes itself under a name on a channel that must already be
 * registered, and forwards every call unchanged to its handler. The handler does the work and sets
 * the return code and the out values. RFAAOIF is the caller's end: it forwards each command to the
 * proxy that ComponentIF.initialize stores, so initialize must succeed before any command is
 * called.
 */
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

        /// <summary>
        /// A null lease means the published object never expires, so callers can still reach it
        /// however long they stay idle.
        /// </summary>
        public override object InitializeLifetimeService() { return (null); }

        public int connect_rem_server(string ipaddr, int port) => _handler.connect_rem_server(ipaddr, port);
        public int connect_mass_spec(string ipaddr, int port) => _handler.connect_mass_spec(ipaddr, port);
        public int disconnect() => _handler.disconnect();
        public int WriteXICData(String filename) => _handler.WriteXICData(filename);
        public int is_connected_rem_server(out int success) => _handler.is_connected_rem_server(out success);
        public int is_connected_mass_spec(out int success) => _handler.is_connected_mass_spec(out success);
        public int set_project(string name) => _handler.set_project(name);
        public int equilibrate() => _handler.equilibrate();
        public int max_equilibrate_time(out int sec) => _handler.max_equilibrate_time(out sec);
        public int start_acq(out double delay) => _handler.start_acq(out delay);
        public int stop_acq() => _handler.stop_acq();
        public int get_instrument_name(out string name) => _handler.get_instrument_name(out name);
        public int get_acq_status(out int status) => _handler.get_acq_status(out status);
        public int set_sample(string batch_id, string seq_name, string method_name) => _handler.set_sample(batch_id, seq_name, method_name);
        public int standby() => _handler.standby();
    }

    /// <summary>
    /// The client of a remote IRFAAO; out values come back through ref.
    /// </summary>
    public class RFAAOIF : ComponentIF
    {
        /// <summary>
        /// The proxy stored by ComponentIF.initialize, cast to the command interface; it stays null
        /// until initialize succeeds.
        /// </summary>
        IRFAAO rem { get { return (IRFAAO)_remote; } }

        public int connect_rem_server(string ipaddr, int port) => rem.connect_rem_server(ipaddr, port);
        public int connect_mass_spec(string ipaddr, int port) => rem.connect_mass_spec(ipaddr, port);
        public int disconnect() => rem.disconnect();
        public int WriteXICData(String filename) => rem.WriteXICData(filename);
        /// <summary>
        /// Passing the ref variable as the out argument replaces whatever the caller put in it with
        /// the remote's value; the other ref methods below work the same way.
        /// </summary>
        public int is_connected_rem_server(ref int success) => rem.is_connected_rem_server(out success);
        public int is_connected_mass_spec(ref int success) => rem.is_connected_mass_spec(out success);
        public int set_project(string name) => rem.set_project(name);
        public int equilibrate() => rem.equilibrate();
        public int max_equilibrate_time(ref int sec) => rem.max_equilibrate_time(out sec);
        public int start_acq(ref double delay) => rem.start_acq(out delay);
        public int stop_acq() => rem.stop_acq();
        public int get_instrument_name(ref string name) => rem.get_instrument_name(out name);
        public int get_acq_status(ref int status) => rem.get_acq_status(out status);
        public int set_sample(string batch_id, string seq_name, string method_name) => rem.set_sample(batch_id, seq_name, method_name);
        public int standby() => rem.standby();
    }
}
