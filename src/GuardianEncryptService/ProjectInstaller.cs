/*
 * Registers the program as a Windows service: the constructor runs the designer setup that adds
 * the process and service installers, and both after-install handlers do nothing.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace GuardianEncryptService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceProcessInstaller1_AfterInstall(object sender,
        InstallEventArgs e)
        {
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
        }
    }
}
