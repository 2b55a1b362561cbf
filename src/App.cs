namespace SkyStats
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    
    /// <summary>
    /// App
    /// </summary>
    public class App : System.Windows.Application
    {
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            SkyStats.App app = new SkyStats.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
