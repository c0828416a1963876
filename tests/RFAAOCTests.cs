using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Qualevex.BTIF;
using Qualevex.RemoteInterfaceFactory;
using Xunit;

namespace RFAAOC.Tests
{
    /// <summary>
    /// The RFAAOS stand-in, run as its own process for the tests of this class.
    /// </summary>
    public class StandIn : IDisposable
    {
        public const int PORT = 19720;
        Process _rfaaos = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RFAAOS.exe") + " " + PORT) { UseShellExecute = false, RedirectStandardOutput = true });

        public StandIn() { _rfaaos.StandardOutput.ReadLine(); }

        public void Dispose() { _rfaaos.Kill(); }
    }

    public class RFAAOCTests : IClassFixture<StandIn>
    {
        static int _next_port = 19731;
        static string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rfaaoc_tests")).FullName;

        /// <summary>
        /// Runs RFAAOC's own entry point on a background thread with a cfg of the test's own.
        /// </summary>
        static void start(string name, string cfg)
        {
            string cfgname = write_cfg(name, cfg);
            // The string array is wrapped in an object array so that Invoke passes it as Main's
            // single parameter instead of spreading it into three arguments.
            Thread main = new Thread(() => Assembly.Load("RFAAOC").EntryPoint.Invoke(null, new object[] { new[] { name, log_of(name), cfgname } }));
            main.IsBackground = true;
            main.Start();
        }

        static string log_of(string name) { return Path.Combine(_dir, name + ".log"); }

        static string write_cfg(string name, string cfg)
        {
            string cfgname = Path.Combine(_dir, name + ".cfg");
            File.WriteAllText(cfgname, cfg);
            // Deleting the old log means the log assertions see only lines from this run.
            File.Delete(log_of(name));
            return cfgname;
        }

        static RFAAOIF caller(int port)
        {
            return new RemoteInterfaceFactory("127.0.0.1", port.ToString()).CreateRemoteInterface<RFAAOIF>(typeof(RFAAOIF));
        }

        static RFAAOIF start_and_reach(string name, string rfnet_ip)
        {
            int port = _next_port++;
            start(name, "PORT=" + port + "\nRFNET_IP=" + rfnet_ip + "\n");
            RFAAOIF rfaaoc = caller(port);
            // Tries up to 50 times at 100 ms each, about five seconds, while the new instance
            // opens its channel; the client is returned whether or not it was reached.
            for (int i = 0; (i < 50) && (rfaaoc.initialize(name) == false); i++) Thread.Sleep(100);
            return rfaaoc;
        }

        static RFAAOIF connected(string name)
        {
            RFAAOIF rfaaoc = start_and_reach(name, "127.0.0.1");
            rfaaoc.connect_rem_server("127.0.0.1", StandIn.PORT);
            rfaaoc.connect_mass_spec("", 0);
            return rfaaoc;
        }

        /// <summary>
        /// is_connected_rem_server and is_connected_mass_spec.
        /// </summary>
        static int[] connections(RFAAOIF rfaaoc)
        {
            // Both values start at 9, which is neither 0 nor 1, so a value that did not come back
            // shows up in the assertion.
            int rem = 9, ms = 9;
            rfaaoc.is_connected_rem_server(ref rem);
            rfaaoc.is_connected_mass_spec(ref ms);
            return new[] { rem, ms };
        }

        [Fact]
        public void serves_its_commands_and_refuses_them_while_not_connected()
        {
            RFAAOIF rfaaoc = start_and_reach("rfaaoc_unconnected", "127.0.0.1");
            string name = "unset";
            Assert.Equal(0, rfaaoc.get_instrument_name(ref name));
            // The name comes back as an empty string, not the "unset" passed in, and the return
            // code is still 0.
            Assert.Equal("", name);
            Assert.Contains("get_instrument_name failed : no connection to remote server", File.ReadAllText(log_of("rfaaoc_unconnected")));
        }

        [Theory]
        [InlineData("rfaaoc_no_rfnet_ip", "PORT=19730\n", "missing cfg entry(s) for RFNET_IP")]
        [InlineData("rfaaoc_no_port", "RFNET_IP=127.0.0.1\n", "missing cfg entry(s) for PORT")]
        [InlineData("rfaaoc_port_in_use", "PORT=19720\nRFNET_IP=127.0.0.1\n", "failed to open tcp channel on port 19720")]
        public void a_failed_start_serves_nothing_and_exits_with_1(string name, string cfg, string logged)
        {
            string args = name + " " + log_of(name) + " " + write_cfg(name, cfg);
            Process rfaaoc = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RFAAOC.exe") + " " + args) { UseShellExecute = false });
            Assert.True(rfaaoc.WaitForExit(10000));
            Assert.Equal(1, rfaaoc.ExitCode);
            Assert.Contains(logged, File.ReadAllText(log_of(name)));
            // 19730 is the port named in the first case's cfg; nothing may answer there under the
            // test's name.
            Assert.False(caller(19730).initialize(name));
        }

        [Fact]
        public void connect_reaches_the_relay_then_the_mass_spec()
        {
            RFAAOIF rfaaoc = start_and_reach("rfaaoc_connect", "127.0.0.1");
            rfaaoc.connect_rem_server("127.0.0.1", StandIn.PORT);
            Assert.Equal(new[] { 1, 0 }, connections(rfaaoc));
            rfaaoc.connect_mass_spec("", 0);
            Assert.Equal(new[] { 1, 1 }, connections(rfaaoc));
        }

        [Fact]
        public void a_sample_runs_and_its_out_values_come_back()
        {
            RFAAOIF rfaaoc = connected("rfaaoc_sample");
            // standby starts at 9 and the others start at 0, so every expected value differs from
            // its starting value and must have come back over the link.
            int sec = 0, equilibrating = 0, acquiring = 0, stopped = 0, standby = 9;
            double delay = 0;
            rfaaoc.set_project("P");
            rfaaoc.set_sample("B", "S", "M");
            rfaaoc.equilibrate();
            rfaaoc.get_acq_status(ref equilibrating);
            rfaaoc.max_equilibrate_time(ref sec);
            rfaaoc.start_acq(ref delay);
            rfaaoc.get_acq_status(ref acquiring);
            rfaaoc.stop_acq();
            rfaaoc.get_acq_status(ref stopped);
            rfaaoc.standby();
            rfaaoc.get_acq_status(ref standby);
            Assert.Equal(new[] { 30, 1, 2, 3, 0 }, new[] { sec, equilibrating, acquiring, stopped, standby });
            Assert.Equal(1.5, delay);
        }

        [Fact]
        public void get_instrument_name_names_the_mass_spec_at_rfnet_ip()
        {
            string name = "";
            connected("rfaaoc_name").get_instrument_name(ref name);
            Assert.Equal("mass spec at 127.0.0.1", name);
        }

        [Fact]
        public void WriteXICData_writes_the_project_and_sample_set()
        {
            RFAAOIF rfaaoc = connected("rfaaoc_xic");
            string path = Path.Combine(_dir, "xic.txt");
            // Removing the old file stops a file left by an earlier run from passing the check.
            File.Delete(path);
            rfaaoc.set_project("P7");
            rfaaoc.set_sample("B7", "S7", "M7");
            rfaaoc.WriteXICData(path);
            Assert.Contains("project=P7\nsample=B7,S7,M7", File.ReadAllText(path));
        }

        [Fact]
        public void disconnect_drops_both_connections()
        {
            RFAAOIF rfaaoc = connected("rfaaoc_disconnect");
            rfaaoc.disconnect();
            Assert.Equal(new[] { 0, 0 }, connections(rfaaoc));
        }

        [Theory]
        [InlineData("rfaaoc_relay_refuses", "127.0.0.2", StandIn.PORT, "Connect rem server error failed to connect to mass spec")]
        [InlineData("rfaaoc_relay_absent", "127.0.0.1", 19729, "Connect rem server error Failed to intialize interface to RFAAOS")]
        public void a_relay_that_refuses_or_is_absent_is_logged_and_leaves_rfaaoc_unconnected(string name, string rfnet_ip, int relay_port, string logged)
        {
            RFAAOIF rfaaoc = start_and_reach(name, rfnet_ip);
            rfaaoc.connect_rem_server("127.0.0.1", relay_port);
            Assert.Equal(new[] { 0, 0 }, connections(rfaaoc));
            Assert.Contains(logged, File.ReadAllText(log_of(name)));
        }
    }
}
