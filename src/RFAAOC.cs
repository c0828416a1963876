/*
 * Wraps a remote interface as a component and forwards each call to it. The constructor loads the
 * config, keeping the RFNET_IP value, and only then registers an RFAAOIFS server built with this
 * instance. connect_rem_server has to succeed before anything else works: it builds the RFAAOIF
 * proxy, initializes it, asks it to connect and then sets _connected. Most forwarding methods
 * first pass through check_ms_if, which blocks them until both the proxy and the flag are set.
 * Every public method returns 0, so results come back only through out parameters or the log.
 */
using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Diagnostics;
using Qualevex.BTIF;
using Qualevex.Component;
using Qualevex.Utilities;
using Qualevex.RemoteInterfaceFactory;
using System.Runtime.Serialization.Formatters;


namespace RFAAOC
{
    class RFAAOC : Component, IRFAAO
    {

        public RFAAOC():base() { }
#region constructor
        /// <summary>
        /// Failure is signalled by the out result, not by the return value. A missing RFNET_IP
        /// entry sets result to -1, so the constructor throws before the interface server is
        /// registered.
        /// </summary>
        public RFAAOC(String name, String logname, String cfgname) : base(name, logname, cfgname)
        {
            int rc = 0;
            load_config(cfgname, out rc);
            if(rc != 0)
            {
                throw (new Exception("RFAAOC Constructor -- Failed to load config file " + cfgname));
            }
            init_iserver(new RFAAOIFS(_name, this));
        }
#endregion
#region  remote interface info

        RemoteInterfaceFactory  rapidFireClient = null;
        ComponentIF rapidFire = null;
        /// <summary>
        /// Stays null until connect_rem_server creates it, and check_ms_if refuses to forward any
        /// call while it is null.
        /// </summary>
        RFAAOIF _mass_spec = null;

        /// <summary>
        /// Becomes true only after the proxy's initialize and connect_rem_server calls both
        /// succeed, and is set back to false when connecting throws.
        /// </summary>
        bool _connected = false;
       
#endregion

#region task_loop
        protected override bool initialize()
        {
            clear_interfaces();
            return base.initialize();
        }

        protected override void task_loop()
        {
        }

#endregion

#region load_config
        string _rapidfire_ipaddr = "";

        /// <summary>
        /// Base loading runs first, and RFNET_IP is looked up only if that reported success.
        /// Missing entry names are gathered in err and logged in one message, after which result
        /// becomes -1. The method returns 0 on every path, so callers must read result instead.
        /// </summary>
        public override int load_config(string path, out int result)
        {
            base.load_config(path, out result);
            string temp = null;


            if (result == 0)
            {
                string err = "";
                const string rfnet_ip_entry = "RFNET_IP";
                if (_cfg_file.GetConfigVal(rfnet_ip_entry, ref temp))
                {
                    _rapidfire_ipaddr = temp;
                }
                else
                {
                    err += rfnet_ip_entry;
                }
              
                if (err != "")
                {
                    log_msg("missing cfg entry(s) for " + err);
                    result = -1;
                }

            }
            return (0);
        }

        private void log_msg(string msg, IComponent_ENUMS.LOG_LEVEL msg_level) { log_msg(msg, (int)msg_level); }
#endregion
        
#region remote_interfaces

        /// <summary>
        /// Each step throws into the catch on failure, and the steps run in this order: build the
        /// factory for ipaddr:port, create the proxy, initialize it with "RFAAOS", then have it
        /// connect using the configured RFNET_IP address and port 9034. The method returns 0
        /// whether or not this works, so callers learn the outcome from is_connected_rem_server.
        /// </summary>
        public int connect_rem_server(string ipaddr, int port)
        {
            rapidFireClient = new RemoteInterfaceFactory(ipaddr, port.ToString());

            try
            {

                log_msg("Connect Rem Server trying IP " + _rapidfire_ipaddr);


                _mass_spec = rapidFireClient.CreateRemoteInterface<RFAAOIF>(typeof(RFAAOIF));

                if (_mass_spec.initialize("RFAAOS") == false)
                { 
                    throw (new Exception("Failed to intialize interface to RFAAOS"));
                }

                if (_mass_spec.connect_rem_server(_rapidfire_ipaddr, 9034) != 0)
                {
                    throw (new Exception("failed to connect to mass spec"));
                }

                _connected = true;
                log_msg("connection established to remote server", IComponent_ENUMS.LOG_LEVEL.INFO);




            }
            catch (Exception e)
            {
                this.log_msg("Connect rem server error " + e.Message);
                rapidFireClient = null;
                _connected = false;
            }
            return (0);
        }


        /// <summary>
        /// Uses the proxy that connect_rem_server created and does not go through check_ms_if. Any
        /// exception, including one raised by the forwarded call, is logged, and 0 is still
        /// returned.
        /// </summary>
        public int connect_mass_spec(string ipaddr, int port)
        {
            try
            {
                this.log_msg("Connect Mass Spec trying IP " + _rapidfire_ipaddr);

                // the remote server we just attached to is already connected to the mass spec
                // so just tell the remote server to connect to the rapidfire mass spec using its already
                // established remote interface

                if (_mass_spec.connect_mass_spec(_rapidfire_ipaddr, 9034) != 0)
                {
                    throw (new Exception("failed to connect to mass spec"));
                }

                log_msg("Connected to Mass Spec " + _rapidfire_ipaddr);
              
            }
            catch (Exception e)
            {
                this.log_msg("Connect mass spec error " + e.Message);
            }


            return (0);
        }


        public int disconnect()
        {
            // When check_ms_if fails, the call is logged and dropped, and the proxy is never
            // called.
            if (check_ms_if(CurrentMethodName()) == false) return (0);
          
            _mass_spec.disconnect();

            log_msg(" got disconnect");

            return (0);

        }

        /// <summary>
        /// The filename is passed straight to the proxy, and the proxy's return value is ignored.
        /// </summary>
        public int WriteXICData(String filename)
        {
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.WriteXICData(filename);

            log_msg(" got WriteXICData");

            return (0);
        }

    


        public int is_connected_rem_server(out int success)
        {
            // this method only returns false if the underly mass spec_if couldn't get a reply from the
            //  remote server.  So check that we are actually connected first.  Also we allow this call to be
            // made, even if we are not connected to the remote server -- it will return false if we aren't connected
            success = 0;
            if (check_ms_if(CurrentMethodName()) == false) return (0);
            int rc = 0;
            int mstemp = 0;
            if (_connected == true)
            {
               rc =  _mass_spec.is_connected_rem_server(ref mstemp);
            }

            // Example: with _connected true, rc 0 and mstemp 1, success is 1. If mstemp is 0, or
            // rc is nonzero, success is 0.
            success = ((mstemp == 1) && (rc == 0) && (_connected == true)) ? 1 : 0;



            return(0);
        }

      

        public int is_connected_mass_spec(out int success)
        {
            // this method only returns false if the underly mass spec_if couldn't get a reply from the
            //  remote server.  So check that we are actually connected first.  Also we allow this call to be
            // made, even if we are not connected to the remote server -- it will return false if we aren't connected
            success = 0;
            if (check_ms_if(CurrentMethodName()) == false) return (0);
            int rc = 0;
            int mstemp = 0;
            if(_connected == true)
            { 
                rc = _mass_spec.is_connected_mass_spec(ref mstemp);
            }

            // Follows the same rule as is_connected_rem_server: all three conditions must hold for
            // success to be 1.
            success = ((mstemp == 1) && (rc == 0) && (_connected == true)) ? 1 : 0;



            return (0);
        }

#endregion


#region IRFAAO 

        /// <summary>
        /// The proxy's return value is discarded, so this method, like the other forwarders,
        /// reports 0 whatever the remote side did.
        /// </summary>
        public int set_project(string name)
        {
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.set_project(name);
            
            return (0);
        }

        public int equilibrate()
        {
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.equilibrate();

            return (0);
        }


        /// <summary>
        /// sec is zeroed before the gate, so a blocked call reports 0 seconds. Otherwise the proxy
        /// fills sec by ref.
        /// </summary>
        public int max_equilibrate_time(out int sec)
        {
            sec = 0;
            if (check_ms_if(CurrentMethodName()) == false) return (0);


            _mass_spec.max_equilibrate_time(ref sec);
            return (0);
        }

        /// <summary>
        /// delay is set to 0.0 first, so it keeps that value when check_ms_if blocks the call.
        /// </summary>
        public int start_acq(out double delay)
        {
            delay = 0.0;
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.start_acq(ref delay);
            return (0);
        }

        public int stop_acq()
        {
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.stop_acq();
            return (0);
        }


        /// <summary>
        /// name starts as an empty string and keeps it unless the proxy fills it by ref.
        /// </summary>
        public int get_instrument_name(out string name)
        {
            name = "";
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.get_instrument_name(ref name);
            return (0);
        }

        /// <summary>
        /// status is 0 when the call is blocked. Otherwise it holds whatever the proxy writes by
        /// ref.
        /// </summary>
        public int get_acq_status(out int status)
        {
            status = 0;
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.get_acq_status(ref status);
            return (0);
        }

        public int set_sample(string batch_id, string seq_name, string method_name)
        {
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.set_sample(batch_id, seq_name, method_name);
            return (0);
        }

        public int standby()
        {
            if (check_ms_if(CurrentMethodName()) == false) return (0);

            _mass_spec.standby();

           log_msg(" got standby");

            return (0);
        }

#endregion



        /// <summary>
        /// Frame 0 is this method itself, so frame 1 is the method that called it. That caller's
        /// name goes into check_ms_if's log message.
        /// </summary>
        string CurrentMethodName()
        {
            return new StackTrace().GetFrame(1).GetMethod().Name;
        }

        /// <summary>
        /// Guards every forwarder except the two connect methods. It returns false and logs the
        /// caller's name when the proxy is null or _connected is false, for example "stop_acq
        /// failed : no connection to remote server".
        /// </summary>
        private bool check_ms_if(string caller)
        {
            bool ret = true;
            if ((_mass_spec == null) || (_connected == false))
            {
                log_msg(caller + " failed : no connection to remote server");
                ret = false;
            }


            return(ret);
        }

    }
}
