/*
 * Starts PBridge by creating its command-line interface and running it.
 */
namespace BelsaRel.PBridge
{
    class Program
    {
        static void Main(string[] args)
        {
            // Start the command-line interface
            PBridge.Cli cli = new Cli();
            cli.Run();
        }
    }
}
