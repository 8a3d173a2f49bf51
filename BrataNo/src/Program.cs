using System.ServiceProcess;

namespace BrataNo
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            ServiceBase[] servicesToRun;
            
            // The process hosts a single service instance.
            servicesToRun = new ServiceBase[] 
                { 
                    new BrataNo()
                };
            
            ServiceBase.Run(servicesToRun);
           
        }
    }
}
