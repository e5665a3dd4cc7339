/*
 * At startup, builds the database when its file is missing and shuts down if building it fails.
 */
using QuaviVan.Common;
using QuaviVan.Models;
using System.IO;
using System.Windows;

namespace QuaviVan
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!File.Exists(Global.DATABASE) && !Database.create())
                Shutdown();
        }
    }
}
