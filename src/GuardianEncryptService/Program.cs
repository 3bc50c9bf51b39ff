using System.ServiceProcess;

namespace GuardianEncryptService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new EncryptService());
        }
    }
}
