using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Qualevex.BTIF;
using Qualevex.RemoteInterfaceFactory;
using Xunit;

namespace RFAAOC.Tests
{
    public class RFAAOCTests
    {
        static int _next_port = 19731;
        static string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rfaaoc_tests")).FullName;

        /// <summary>
        /// Runs RFAAOC's own entry point on a background thread with a cfg of the test's own.
        /// </summary>
        static Thread start(string name, string cfg)
        {
            string cfgname = Path.Combine(_dir, name + ".cfg");
            File.WriteAllText(cfgname, cfg);
            File.Delete(log_of(name));
            Thread main = new Thread(() => Assembly.Load("RFAAOC").EntryPoint.Invoke(null, new object[] { new[] { name, log_of(name), cfgname } }));
            main.IsBackground = true;
            main.Start();
            return main;
        }

        static string log_of(string name) { return Path.Combine(_dir, name + ".log"); }

        static RFAAOIF caller(int port)
        {
            return new RemoteInterfaceFactory("127.0.0.1", port.ToString()).CreateRemoteInterface<RFAAOIF>(typeof(RFAAOIF));
        }

        static RFAAOIF start_and_reach(string name, string cfg)
        {
            int port = _next_port++;
            start(name, "PORT=" + port + "\n" + cfg);
            RFAAOIF rfaaoc = caller(port);
            for (int i = 0; (i < 50) && (rfaaoc.initialize(name) == false); i++) Thread.Sleep(100);
            return rfaaoc;
        }

        [Fact]
        public void serves_its_commands_and_refuses_them_while_not_connected()
        {
            RFAAOIF rfaaoc = start_and_reach("rfaaoc_unconnected", "RFNET_IP=127.0.0.1\n");
            string name = "unset";
            Assert.Equal(0, rfaaoc.get_instrument_name(ref name));
            Assert.Equal("", name);
            Assert.Contains("get_instrument_name failed : no connection to remote server", File.ReadAllText(log_of("rfaaoc_unconnected")));
        }

        [Theory]
        [InlineData("rfaaoc_no_rfnet_ip", "PORT=19730\n", "missing cfg entry(s) for RFNET_IP")]
        [InlineData("rfaaoc_no_port", "RFNET_IP=127.0.0.1\n", "missing cfg entry(s) for PORT")]
        public void a_cfg_missing_an_entry_serves_nothing(string name, string cfg, string logged)
        {
            Assert.True(start(name, cfg).Join(10000));
            Assert.Contains(logged, File.ReadAllText(log_of(name)));
            Assert.False(caller(19730).initialize(name));
        }
    }
}
