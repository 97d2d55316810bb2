/*
 * Runs the merge once and turns any exception into a message on standard error and exit code 1,
 * else 0.
 */
using System;

namespace HGLAMerger
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            try
            {
                HGLAResultMerger merger = new HGLAResultMerger();
                merger.UpdateWorkbook();
            }
            catch (Exception e)
            {
                Console.Error.Write(e.ToString());
                return 1;
            }
            return 0;
        }
    }
}
