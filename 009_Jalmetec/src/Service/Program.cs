using System;

namespace Jalmetec.Service
{
    /// <summary>
    /// Runs the service in a console, without the runner, until Enter or the end of input.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var service = new HostServiceImplementation();
            service.OnStart(args, true);
            Console.ReadLine();
            service.OnStop();
        }
    }
}
