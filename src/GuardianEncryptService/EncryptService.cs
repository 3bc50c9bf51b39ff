using System.ServiceProcess;
using System.Threading;
using System.Timers;
using TelraNix;

namespace GuardianEncryptService
{
    /// <summary>
    /// The TelraNix service: every minute it looks for new payment files and sends them, one run
    /// at a time.
    /// </summary>
    public class EncryptService : ServiceBase
    {
        private readonly System.Timers.Timer timer = new System.Timers.Timer(60000);

        public EncryptService()
        {
            ServiceName = "TelraNix";
            timer.Elapsed += Timer_Elapsed;
        }

        protected override void OnStart(string[] args)
        {
            EventLogger.LoggerSetup();
            timer.Start();
        }

        protected override void OnStop()
        {
            timer.Stop();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A run still busy from the minute before makes this tick wait for the next one.
            if (!Monitor.TryEnter(timer))
            {
                return;
            }
            try
            {
                new GetData().CheckFromFiles();
            }
            finally
            {
                Monitor.Exit(timer);
            }
        }
    }
}
