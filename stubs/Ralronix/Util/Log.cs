// Stand-in for the maker's library Ralronix.Core.Util (not served by any registry): only the
// members the client library calls. See README.md.
using System;
using System.Diagnostics;

namespace Ralronix.Core.Util
{
    /// <summary>
    /// Named log writing each line, with the time and the name, to System.Diagnostics.Trace.
    /// </summary>
    public class Log
    {
        private string name;

        public Log(string name)
        {
            this.name = name;
        }

        public void Info(string message)
        {
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} INFO {2}", DateTime.Now, name, message));
        }
    }
}
