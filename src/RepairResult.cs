/*
 * Pairs a settable success flag with a text message to report one outcome.
 */
using System.Windows.Forms;
using System.ServiceProcess;
using System.Web.Script.Serialization;
using System.Management;
using Microsoft.Win32;

namespace Norreren {
    public class RepairResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
