/*
 * Installer found through RunInstaller(true); its designer part registers the service under
 * LocalSystem.
 */
using System.Configuration.Install;
using System.ComponentModel;

namespace ralmelio.winservice {
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer {
        public ProjectInstaller()  {
            InitializeComponent();
        }
    }
}
