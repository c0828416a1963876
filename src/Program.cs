using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Qualevex.Component;


namespace RFAAOC
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Any exception, such as a config load failure from the constructor, is written to
            // stderr and the process exits with status 1.
            try
            {
                List<String> arglist = new List<string>(args); //puts input arguments (passed in from batch file) into argslist.

                // The type argument picks which component gets built. The argument list goes on to
                // its name, logname and cfgname constructor.
                Component.main<RFAAOC>(arglist); //Runs the RFAAOC component.
            }
            catch (Exception e)
            { 
                Console.Error.WriteLine(e.GetBaseException().Message);
                Environment.ExitCode = 1;
            }
        }
    }
}
