// A stand-in for the RFAAOS remote server and the mass spec behind it, neither of which can be had
// here. `RFAAOS.exe <port> [mass spec ip, default 127.0.0.1]` serves "RFAAOS" on that port; it
// stands for the mass spec at that ip and keeps the state that the commands set.
using System;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Qualevex.BTIF;

namespace RFAAOS
{
    class MassSpec : IRFAAO
    {
        string _ms_ipaddr;
        string _connected_ipaddr = null;
        bool _ms_connected = false;
        string _project = "";
        string _sample = "";
        int _acq_status = 0; // 0 standby, 1 equilibrating, 2 acquiring, 3 stopped

        MassSpec(string ms_ipaddr) { _ms_ipaddr = ms_ipaddr; }

        static void Main(string[] args)
        {
            ChannelServices.RegisterChannel(new TcpChannel(int.Parse(args[0])), false);
            new RFAAOIFS("RFAAOS", new MassSpec(args.Length > 1 ? args[1] : "127.0.0.1"));
            Console.WriteLine("RFAAOS stand-in serving on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public int connect_rem_server(string ipaddr, int port)
        {
            if (ipaddr != _ms_ipaddr) return (-1);
            _connected_ipaddr = ipaddr;
            _ms_connected = false;
            return (0);
        }

        public int connect_mass_spec(string ipaddr, int port)
        {
            if ((_connected_ipaddr == null) || (ipaddr != _connected_ipaddr)) return (-1);
            _ms_connected = true;
            return (0);
        }

        public int disconnect()
        {
            _connected_ipaddr = null;
            _ms_connected = false;
            return (0);
        }

        public int WriteXICData(String filename)
        {
            File.WriteAllText(filename, "project=" + _project + "\nsample=" + _sample + "\nstatus=" + _acq_status + "\n");
            return (0);
        }

        public int is_connected_rem_server(out int success) { success = (_connected_ipaddr != null) ? 1 : 0; return (0); }
        public int is_connected_mass_spec(out int success) { success = _ms_connected ? 1 : 0; return (0); }
        public int set_project(string name) { _project = name; return (0); }
        public int equilibrate() { _acq_status = 1; return (0); }
        public int max_equilibrate_time(out int sec) { sec = 30; return (0); }
        public int start_acq(out double delay) { delay = 1.5; _acq_status = 2; return (0); }
        public int stop_acq() { _acq_status = 3; return (0); }
        public int get_instrument_name(out string name) { name = "mass spec at " + _connected_ipaddr; return (0); }
        public int get_acq_status(out int status) { status = _acq_status; return (0); }
        public int set_sample(string batch_id, string seq_name, string method_name) { _sample = batch_id + "," + seq_name + "," + method_name; return (0); }
        public int standby() { _acq_status = 0; return (0); }
    }
}
