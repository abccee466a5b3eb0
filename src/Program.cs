/*
 * Passes the command-line arguments to Vjoin, whose constructor does the whole job.
 */
namespace vjoin {
    class Program {
        static void Main(string[] args) {
            // The constructor normally ends the process itself through Environment.Exit.
            new Vjoin(args);
        }
    }
}
